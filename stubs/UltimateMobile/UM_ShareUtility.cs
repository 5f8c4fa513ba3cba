// Stands in for the Ultimate Mobile plugin's share sheet (UM_ShareUtility): nothing is shared, the engine log tells what would be.
using UnityEngine;

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message, Texture2D media = null)
	{
		Debug.Log("Share (system sheet): " + caption + " | " + message + (media != null ? " | with image" : ""));
	}

	public static void FacebookShare(string message, Texture2D image)
	{
		Debug.Log("Share (Facebook): " + message + (image != null ? " | with image" : ""));
	}

	public static void TwitterShare(string status, Texture2D image)
	{
		Debug.Log("Share (Twitter): " + status + (image != null ? " | with image" : ""));
	}
}
