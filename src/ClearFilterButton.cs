/*
 * Empty component whose Start and Update do nothing, adding no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearFilterButton : MonoBehaviour 
{
  void Start()
  {
    
  }

  void Update()
  {
    
  }
}
