/*
 * Shows a message and hides its own object three seconds after each time it is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectiveMessage : MonoBehaviour 
{
	[SerializeField] private Text text;
	
	public void SetText(string msg)
	{
		text.text = msg;
	}
	
	void OnEnable()
	{
		StartCoroutine(WaitThenDisable());
	}
	
	IEnumerator WaitThenDisable()
	{
		yield return new WaitForSeconds(3f);
		gameObject.SetActive(false);
	}
}
