/*
 * Opens the leaderboards when the game service is connected; otherwise shows the sign-in prompt.
 */
using UnityEngine;

public class LeaderboardsButton : MonoBehaviour {

    [SerializeField]
    private GameObject signInPrompt;

    void Start()
    {
    }

    public void OnClick() {
        if ( GameServiceManager.Instance.IsConnected() ) {
            GameServiceManager.Instance.ShowLeaderboards();
        } else {
            signInPrompt.SetActive( true );
        }
    }
}
