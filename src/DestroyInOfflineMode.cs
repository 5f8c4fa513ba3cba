/*
 * Destroys its GameObject whenever it is enabled while the network manager is in offline mode.
 */
using UnityEngine;

public class DestroyInOfflineMode : MonoBehaviour
{
  void OnEnable()
  {
    if (NetworkManagerTorrinex.IsInOfflineMode())
    {
      Destroy(gameObject);
    }
  }
}
