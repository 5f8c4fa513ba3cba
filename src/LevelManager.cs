/*
 * Maps the three Level values to scene names. Any other value aborts: it hides the connecting
 * prompt, disconnects, and returns to the start menu. The known levels offer capacities of 2, 4 or
 * 6 and other levels none; the default capacity is 4 for every level.
 */
using UnityEngine;


public class LevelManager
{
    public static void LoadLevel( Level level ) {
        switch ( level ) {
            case Level.Level1:
                Application.LoadLevel( "level_city" );
                break;
            case Level.Level2:
                Application.LoadLevel( "level_station" );
                break;
            case Level.Level3:
                Application.LoadLevel( "level_temple" );
                break;
            default:
                ConnectingPrompt.Hide();
                NetworkManagerTorrinex.Instance().Disconnect();
                MenusManager.Instance().OpenMenu( MenuType.START );
                return;
        }
    }

    public static int[] GetCapacities( Level level ) {
        switch ( level ) {
            case Level.Level1:
            case Level.Level2:
            case Level.Level3:
                return new int[] { 2, 4, 6 };
            default:
                return new int[] { };
        }
    }

    public static int GetDefaultCapacity( Level level ) {
        return 4;
    }
}
