/*
 * Sets the static isSharing flag, starts a share through CaptureManager, and clears the flag again
 * five seconds later with a coroutine.
 */
using UnityEngine;
using System.Collections;

public class ShareButton : MonoBehaviour
{
	public static bool isSharing = false;

	public void Share()
	{
		isSharing = true;
		CaptureManager.Share(ShareType.MORE);
		StartCoroutine(WaitThenSetNotSharing());
	}

	IEnumerator WaitThenSetNotSharing()
	{
		yield return new WaitForSeconds(5f);

		isSharing = false;
	}
}
