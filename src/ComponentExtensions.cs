using UnityEngine;

public static class ComponentExtensions
{
	/// <summary>
	/// The component's transform as a RectTransform, or null for a plain Transform.
	/// </summary>
	public static RectTransform rectTransform(this Component c)
	{
		return c.transform as RectTransform;
	}
}
