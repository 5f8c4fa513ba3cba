/*
 * Switches the network manager into offline mode whenever this object is enabled.
 */
using UnityEngine;

public class OfflineMode : MonoBehaviour 
{
	void OnEnable()
	{
		NetworkManagerTorrinex.Instance().EnterOfflineMode();
	}
}
