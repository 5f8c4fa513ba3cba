/*
 * A level choice among sibling buttons. A click highlights only this button, applies the level as
 * a filter to the server list if one is set, and stores it in the static selectedLevel, which
 * other code can read. It can also launch a game. A button with startSelected clicks itself each
 * time it is enabled, so the default choice comes back whenever the menu is shown.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelButton : MonoBehaviour {

    [SerializeField]
    private bool startSelected = false;

    [SerializeField]
    private GameObject highlight;

    [SerializeField]
    private ServerList serverList;
    [SerializeField]
    private Level level;

    [SerializeField]
    private bool launchGame = false;

    public static Level selectedLevel = default(Level);
	
    void OnEnable()
    {
        if ( startSelected ) {
            OnClick();
        }
    }

	public void Highlight() {
        if ( highlight != null ) {
            highlight.SetActive( true );
        }
	}
	
	public void Unhighlight() {
        if ( highlight != null ) {
            highlight.SetActive( false );
        }
	}
	
	public void OnClick() {
        // Unhighlights every LevelButton under the same parent, this one included, before
        // highlighting this one, so exactly one stays highlighted.
        foreach ( LevelButton lb in gameObject.transform.parent.gameObject.GetComponentsInChildren<LevelButton>() ) {
            lb.Unhighlight();
        }
        Highlight();
        if ( serverList != null ) {
            serverList.SetLevelFilter( level );
            serverList.Filter();	
        }
        selectedLevel = level;

        if ( launchGame ) {
            Launch();
        }
	}

    /// <summary>
    /// When online, disconnects and returns to the start menu; only in offline mode is a room
    /// created directly.
    /// </summary>
    void Launch() {
        if ( !NetworkManagerTorrinex.IsInOfflineMode() ) {
            NetworkManagerTorrinex.Instance().Disconnect();
            MenusManager.Instance().OpenMenu( MenuType.START );
        } else {
            NetworkManagerTorrinex.Instance().CreateAndJoinServer( null, false, 0, 10 );
        }
        
    }
}
