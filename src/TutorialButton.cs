/*
 * isPressed is true from when a pointer goes down on this UI element until it is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool isPressed;

	public void OnPointerDown(PointerEventData data)
	{
		isPressed = true;
	}

	public void OnPointerUp(PointerEventData data)
	{
		isPressed = false;
	}
}
