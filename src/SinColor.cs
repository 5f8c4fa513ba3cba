/*
 * Each frame, every child Text and Image is tinted with a colour swinging between colorA and
 * colorB, and ChangeColors swaps the two colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinColor : MonoBehaviour
{
	[SerializeField]private Color colorA, colorB;
	[SerializeField]private float speed;

	// Update is called once per frame
	void Update ()
	{
		foreach (Text t in GetComponentsInChildren<Text>())
		{
			// Sin gives -1 to 1, so (sin + 1) * 0.5 maps it to 0 to 1; one full cycle takes 2π /
			// speed seconds, e.g. about 3.14 s at speed 2.
			t.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1) * 0.5f);
		}
		foreach (Image i in GetComponentsInChildren<Image>())
		{
			i.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1) * 0.5f);
		}
	}

	public void ChangeColors(Color a, Color b)
	{
		colorA = a;
		colorB = b;
	}
}
