/*
 * Cycles a UI Text through the configured strings, showing the next one each time the period
 * elapses.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextSwitcher : MonoBehaviour
{
    [SerializeField] string[] texts;
    [SerializeField] float period;
    [SerializeField] Text text;

    float nextSwitch;
    int ind;

    void Update()
    {
        if (texts.Length == 0) return;

        if (Time.time > nextSwitch)
        {
            // The index is incremented before use, so three strings show in the order 1, 2, 0, 1.
            ind = (ind + 1) % texts.Length;
            text.text = texts[ind];
            nextSwitch = Time.time + period;
        }
    }
}
