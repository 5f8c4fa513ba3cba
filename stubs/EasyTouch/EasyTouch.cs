// Stands in for the EasyTouch asset (EasyTouch, Gesture): a scene component turning the engine's touches into
// On_TouchStart (touch began), On_Swipe (touch moved) and On_TouchUp (touch ended or cancelled) events.
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	public Vector2 position;

	/// <summary>
	/// The position as a fraction of the screen size (0 to 1 on each axis).
	/// </summary>
	public Vector2 NormalizedPosition()
	{
		return new Vector2(position.x / Screen.width, position.y / Screen.height);
	}
}

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchHandler(Gesture gesture);

	public static event TouchHandler On_TouchStart;
	public static event TouchHandler On_Swipe;
	public static event TouchHandler On_TouchUp;

	void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			TouchHandler handler = null;
			if (touch.phase == TouchPhase.Began)
			{
				handler = On_TouchStart;
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				handler = On_Swipe;
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				handler = On_TouchUp;
			}
			if (handler != null)
			{
				Gesture g = new Gesture();
				g.fingerIndex = touch.fingerId;
				g.position = touch.position;
				handler(g);
			}
		}
	}
}
