/*
 * Spins the object about the up axis at degreesPerSecond, frame-rate independent, in local or
 * world space.
 */
using UnityEngine;

public class KeepRotating : MonoBehaviour {

    [SerializeField]
    private bool locally = false;
    public float degreesPerSecond = 15.0f;

    void Update()
    {
        transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime, locally ? Space.Self : Space.World);
    }
}
