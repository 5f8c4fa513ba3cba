/*
 * Scales the EventSystem's drag threshold with screen DPI, floors the result and never lets it
 * fall below 5 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragThreshholdSetter : MonoBehaviour 
{
	void Start () 
  {
    EventSystem e = GetComponent<EventSystem>();

    int old = e.pixelDragThreshold;

    // At 480 dpi this gives floor(7.55) = 7, and a dpi of 0 is raised to 5.
    e.pixelDragThreshold = Mathf.FloorToInt(0.015723271f * Screen.dpi);

    if (e.pixelDragThreshold < 5)
    {
      e.pixelDragThreshold = 5;
    }
	}
}
