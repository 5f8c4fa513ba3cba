/*
 * Fills the text with the game service's win and kill totals each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsText : MonoBehaviour
{
    [SerializeField]private Text text;

    void OnEnable()
    {
        text.text = "Matches Won: " + GameServiceManager.Instance.Wins().ToString()
            + "\nTotal Frags: " + GameServiceManager.Instance.Kills().ToString();
    }
}
