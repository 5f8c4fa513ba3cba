using UnityEngine;
using System.Collections;

public class HideAfter : MonoBehaviour 
{
	[SerializeField]
	private float after = 0.0f;

	private void OnEnable() 
	{
		// Restarts on each enable, so a reused object gets the full delay again.
		StartCoroutine (WaitThenHide (after));
	}

	// Wait the allotted amount of time then hide the GameObject that this behavior is attached to.
	private IEnumerator WaitThenHide( float waitTime )
	{
		yield return new WaitForSeconds (waitTime);
		// Unity stops coroutines on deactivation, so a disable before the wait ends cancels this.
		gameObject.SetActive (false);
	}
}
