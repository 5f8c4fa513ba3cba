/*
 * Turns the object about its vertical axis each frame to face the main camera, ignoring any height
 * difference.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour 
{
  void Update()
  {
    if (Camera.main != null)
    {
      transform.rotation = Quaternion.LookRotation(new Vector3(Camera.main.transform.position.x - transform.position.x,
        0.0f, Camera.main.transform.position.z - transform.position.z));
    }
  }
}
