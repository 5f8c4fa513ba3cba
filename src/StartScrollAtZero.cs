/*
 * When enabled with animateIn set, the attached ScrollRect is animated back to its zero position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StartScrollAtZero : MonoBehaviour
{
    [SerializeField]private bool animateIn;
    private ScrollRect sr;

    void OnEnable()
    {
        sr = GetComponent<ScrollRect>();

        if (sr != null && animateIn)
        {
            StartCoroutine(AnimateIn());
        }
    }

    IEnumerator AnimateIn()
    {
        // Both positions start at 5 and drop by 20 per second, reaching zero in about a quarter
        // second.
        sr.horizontalNormalizedPosition = 5f;
        sr.verticalNormalizedPosition = 5f;
        while (sr.horizontalNormalizedPosition >= 0 && sr.verticalNormalizedPosition >= 0)
        {
            sr.horizontalNormalizedPosition -= 20f * Time.deltaTime;
            sr.verticalNormalizedPosition -= 20f * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // The positions are set to exactly zero because the loop stops once one of them drops
        // below it.
        sr.horizontalNormalizedPosition = 0f;
        sr.verticalNormalizedPosition = 0f;
        yield break;
    }
}
