/*
 * Keeps a slider's value in a static field that other code can read without a reference. Awake
 * seeds it from the Slider on the same object, and OnValueChange keeps it current.
 */
using UnityEngine;
using UnityEngine.UI;

public class MotionSmoothing : MonoBehaviour
{
    public static float value;

    private void Awake()
    {
        value = GetComponent<Slider>().value;
    }

    public void OnValueChange(float val)
    {
        value = val;
    }
}
