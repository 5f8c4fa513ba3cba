using UnityEngine;

/// <summary>
/// On a tutorial waypoint with a trigger collider: hides the waypoint when the local player
/// reaches it, which the tutorial waits for.
/// </summary>
public class TutorialWaypoint : MonoBehaviour
{
	void OnTriggerEnter(Collider c)
	{
		NetworkedPlayer np = c.gameObject.GetComponentInParent<NetworkedPlayer>();

		if (np != null && np == NetworkedPlayer.myPlayer)
		{
			gameObject.SetActive(false);
		}
	}
}
