/*
 * Starts a new Photon connection when clicked and shows a connecting prompt. Both prompts hide
 * once the master server or the lobby is reached.
 */
using UnityEngine;

public class PhotonConnectButton : Photon.PunBehaviour
{
	[SerializeField] private GameObject connectivityPrompt;
	[SerializeField] private GameObject connectingPrompt;

	public void OnClick()
	{
		NetworkManagerTorrinex.Instance().Disconnect();
		NetworkManagerTorrinex.Instance().Connect();
		connectingPrompt.SetActive(true);
	}

	public override void OnConnectedToMaster()
	{
		connectivityPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
	}

	public override void OnJoinedLobby()
	{
		connectivityPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
	}
}
