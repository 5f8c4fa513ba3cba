/*
 * Sends a coin display refresh to the multiplayer or single-player match-over menu, whichever is
 * current, then plays a coin sound.
 */
using UnityEngine;

public class CoinUIupdate : MonoBehaviour 
{
  public void UpdateCoinUI()
  {
    if (MenusManager.Instance().GetCurMenuType() == MenuType.MP_MATCH_OVER)
    {
      MenuMatchOverMP.Instance().UpdateCoinUI();
    }
    else
    {
      MenuMatchOverSP.Instance().UpdateCoinUI();
    }

    SoundManager.PlaySound2D(GameSound.Menu_Coin_Ching);
  }
}
