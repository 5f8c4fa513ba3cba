/*
 * A single join-error prompt, hidden at Awake; Show finds it if needed, shows the message, and
 * hides the connecting prompt.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinFailPrompt : MonoBehaviour
{
    private static JoinFailPrompt jfp;

    [SerializeField]
    private Text text;

    void Awake()
    {
        jfp = this;
        gameObject.SetActive( false );
    }

    public static void Show( string error ) {
        if ( jfp == null ) { jfp = FindObjectOfType<JoinFailPrompt>(); }
        jfp.gameObject.SetActive( true );
        jfp.text.text = "There was a problem joining the game:\n" + error;
        ConnectingPrompt.Hide();
    }
}
