/*
 * Shows Photon's online and in-battle player counts, refreshed on enable or through Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCount : MonoBehaviour 
{
	[SerializeField] private Text text;

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		text.text = PhotonNetwork.countOfPlayers + " Players Online (" + PhotonNetwork.countOfPlayersInRooms + " In Battle)";
	}
}
