/*
 * Component whose Start and Update bodies are empty, so it does no work at runtime.
 */
using UnityEngine;

public class MeshCombineChildren : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
