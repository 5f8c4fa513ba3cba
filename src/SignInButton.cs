using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

/// <summary>
/// Both methods are empty, so this component does nothing.
/// </summary>
public class SignInButton : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
