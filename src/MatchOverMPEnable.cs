/*
 * Shows the share button only when a kill capture exists, checked each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class MatchOverMPEnable : MonoBehaviour {
	[SerializeField]
	private GameObject shareButton;
	
	private void OnEnable()
	{
		if (CaptureManager.HasCapture())
			shareButton.SetActive(true);
		else
			shareButton.SetActive(false);		
	}
}
