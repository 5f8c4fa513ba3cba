/*
 * Shows the connectivity prompt whenever the menu opens without a ready Photon connection and
 * hides it otherwise, and shows it again on any failed connection, disconnect or connection loss
 * reported by Photon.
 */
using UnityEngine;

public class ServerMenu : Photon.PunBehaviour
{
	[SerializeField]private GameObject connectivityPrompt;

	void OnEnable()
	{
		if (!PhotonNetwork.connectedAndReady)
		{
			connectivityPrompt.SetActive(true);
		}
		else
		{
			connectivityPrompt.SetActive(false);
		}
		ConnectingPrompt.Hide();
	}

    void Start()
    {
        // Running the same check on Start covers the first activation.
        OnEnable();
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        connectivityPrompt.SetActive(true);
    }

	public override void OnDisconnectedFromPhoton()
	{
        connectivityPrompt.SetActive(true);
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
        connectivityPrompt.SetActive(true);
	}
}
