/*
 * Component with empty Start and Update bodies, so it does no work at runtime.
 */
using UnityEngine;

public class NetworkedBullets : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
