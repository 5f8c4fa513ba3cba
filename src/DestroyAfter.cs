/*
 * On Start, removes its GameObject after the given seconds (1 by default), through the object pool
 * when pooled.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour 
{
  [SerializeField] private bool pooled;
  [SerializeField] private float after = 1.0f;

  void Start () 
  {
    if (pooled)
    {
      ObjectPoolManager.DestroyPooled(gameObject, after);
    }
    else
    {
      Destroy(gameObject, after);
    }
  }
}
