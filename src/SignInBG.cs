/*
 * Hides its own GameObject when Dismiss is called.
 */
using UnityEngine;

public class SignInBG : MonoBehaviour
{

	public void Dismiss()
    {
        gameObject.SetActive(false);
    }
}
