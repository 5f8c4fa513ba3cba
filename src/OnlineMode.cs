/*
 * Takes the network manager out of offline mode whenever this object is enabled.
 */
using UnityEngine;

public class OnlineMode : MonoBehaviour 
{
	void OnEnable()
	{
		NetworkManagerTorrinex.Instance().ExitOfflineMode();
	}
}
