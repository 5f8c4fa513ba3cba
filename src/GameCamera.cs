/*
 * Exposes the Camera from the most recent Awake; Instance returns null before any has run.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour 
{
  private static Camera gameCamera;

  public static Camera Instance()
  {
    return gameCamera;
  }

  void Awake()
  {
    gameCamera = gameObject.GetComponent<Camera>();
  }
}
