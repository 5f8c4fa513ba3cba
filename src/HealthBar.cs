/*
 * Shows a health bar and a shield bar that turn to face the game camera, scaled from the linked
 * player's values. It also keeps a row of pickup indicators. Start creates the list of active
 * indicators. ShowSpecial adds the spread indicator to that list, and HidePickup removes an
 * indicator. After either change, ReorderPickups lays the remaining indicators out again from the
 * base position.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthBar : MonoBehaviour
{
	[SerializeField]
	private GameObject healthBar;

	[SerializeField]
	private NetworkedPlayer networkedPlayer;

	[SerializeField]
	private GameObject shieldBar;

	[SerializeField]
	private GameObject shieldContainer;

	[SerializeField]
	private Transform baseIndicatorTransform;

	[SerializeField]
	private PickupIndicator spreadIndicator;

	[SerializeField]
	private PickupIndicator laserIndicator;

	[SerializeField]
	private PickupIndicator needleIndicator;

	private GameObject camera = null;

	private List<PickupIndicator> activePickupIndicators;

	public void HideAllPickups()
	{
		spreadIndicator.Hide ();

		laserIndicator.Hide ();

		needleIndicator.Hide ();
	}

	public void ShowSpecial( float showTime )
	{
		spreadIndicator.Show (showTime);
		laserIndicator.Hide ();
		needleIndicator.Hide ();

		// The check keeps the spread indicator in the list only once, even after repeated calls.
		if( !activePickupIndicators.Contains(spreadIndicator) )
		{
			activePickupIndicators.Add (spreadIndicator);
		}
		ReorderPickups ();
	}

	public void HidePickup( PickupIndicator pi )
	{
		// The list is null until Start runs, so an early call skips the removal and the layout
		// does nothing.
		if( activePickupIndicators != null )
		{
			activePickupIndicators.Remove (pi);
		}
		ReorderPickups ();
	}

	//Restacks the active pickups side by side so that no gap remains
	//when a pickup is removed from the middle of the list.
	private void ReorderPickups()
	{
		float offset = 0;
		if( activePickupIndicators != null )
		{
			foreach( PickupIndicator pi in activePickupIndicators )
			{
				pi.gameObject.transform.localPosition = baseIndicatorTransform.localPosition + Vector3.right * offset;
				// Each slot is 1.2 times the indicator's x scale. For example, three indicators
				// with scale 0.5 sit at offsets 0, 0.6 and 1.2.
				offset += pi.gameObject.transform.localScale.x * 1.2f;
			}
		}
	}

	void Start()
	{
		activePickupIndicators = new List<PickupIndicator> ();
		if (GameCamera.Instance () != null) {
			camera = GameCamera.Instance ().gameObject;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// The camera may not exist yet, so the lookup is retried every frame until it succeeds.
		if (camera == null && GameCamera.Instance() != null) {
			camera = GameCamera.Instance().gameObject;
		}

		if (camera == null) {
			return;
		}

		// Pointing along the reversed camera forward turns the bar's face toward the viewer.
		transform.rotation = Quaternion.LookRotation (-camera.transform.forward, Vector3.up);

		// The width is 3 times health, so a health of 0.5 gives a width of 1.5.
		healthBar.transform.localScale = new Vector3 (3 * networkedPlayer.health, healthBar.transform.localScale.y, healthBar.transform.localScale.z);

		// With no shield left, the whole shield container is hidden rather than drawn at zero
		// width.
		if (networkedPlayer.shield <= 0) {
			shieldContainer.SetActive (false);
		} else {
			shieldContainer.SetActive (true);
			shieldBar.transform.localScale = new Vector3 (3 * (networkedPlayer.shield / 1f), shieldBar.transform.localScale.y, shieldBar.transform.localScale.z);
		}
	}
}
