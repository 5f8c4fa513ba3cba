/*
 * Destroys its GameObject whenever it is enabled after the tutorial has been done.
 */
using UnityEngine;

public class DestroyIfDoneTutorial : MonoBehaviour 
{
  private void OnEnable()
  {
    if (TutorialManager.hasDoneTutorial)
    {
      Destroy(gameObject);
    }
  }
}
