/*
 * Holds the colour swatch images and lets other code tint them through a static instance set in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwatchManager : MonoBehaviour
{
	[SerializeField]private Image[] headColors;
	[SerializeField]private Image[] bodyColors;
	[SerializeField]private Image headHighlight, bodyHighlight;

	private static SwatchManager swatchManager;

	void Awake()
	{
		swatchManager = this;
	}

	public static SwatchManager Instance()
	{
		return swatchManager;
	}

	public void SetHeadColor(int colNum, Color color)
	{
		// colNum must be a valid index into the array.
		headColors[colNum].color = color;
	}

	public void SetBodyColor(int colNum, Color color)
	{
		bodyColors[colNum].color = color;
	}
}
