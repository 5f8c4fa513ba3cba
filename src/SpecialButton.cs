/*
 * Fires the local player's special ability and shows its cooldown as a radial fill. A positive
 * return from TrySpecial empties the meter and starts a coroutine that refills it over that many
 * seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SpecialButton : MonoBehaviour
{
    [SerializeField]private Image radialImage;

    void OnEnable()
    {
        radialImage.fillAmount = 1;
    }

	public void OnPressed()
    {
        if (NetworkedPlayer.myPlayer != null)
        {
            float sTime = NetworkedPlayer.myPlayer.TrySpecial();
            // A return of zero or less leaves the meter untouched.
            if (sTime > 0)
            {
                radialImage.fillAmount = 0;
                StartCoroutine(RefillMeter(sTime));
            }
        }
    }

    IEnumerator RefillMeter(float duration)
    {
        float fillStartTime = Time.time;
        while (radialImage.fillAmount < 1)
        {
            yield return new WaitForEndOfFrame();
            // Fill is elapsed time over duration, e.g. 2 s into a 4 s cooldown gives 0.5, clamped
            // to 0 to 1.
            radialImage.fillAmount = Mathf.Clamp((Time.time - fillStartTime) / duration, 0, 1);

            if (NetworkedPlayer.myPlayer != null)
            {
                // If the local player dies, the meter is set to full and the refill stops.
                if (!NetworkedPlayer.myPlayer.isAlive)
                {
                    radialImage.fillAmount = 1f;
                    yield break;
                }
            }
        }
    }
}
