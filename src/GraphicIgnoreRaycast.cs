using UnityEngine;

/// <summary>
/// Attach this to a UI element to allow clicks to fall through.
/// </summary>

public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
	/// <summary>
	/// Turns off any raycast events.
	/// </summary>
	/// <param name="screenPoint"></param>
	/// <param name="eventCamera"></param>
	/// <returns>Whether the raycast is valid.</returns>
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		// Returning false for every point makes the raycaster skip this graphic, so clicks reach
		// what lies behind it.
		return false;
	}
}
