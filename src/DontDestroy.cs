/*
 * Keeps its GameObject alive across scene loads from the moment Start runs.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour 
{
	void Start () 
  {
    DontDestroyOnLoad(gameObject);
	}
}
