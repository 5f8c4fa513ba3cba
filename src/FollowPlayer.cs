/*
 * Keeps a camera rig over the followed player on X and Z at its own height. The rig is shifted by
 * an eased offset built from the player's camera offset, plus a lean toward other players when the
 * player is not attacking. The shared audio listener is moved one unit above the player.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour 
{
  private NetworkedPlayer player;

  private Vector3 offset;
  private Vector3 playersOffset;

  public void SetPlayer(NetworkedPlayer po)
  {
    player = po;

    transform.position = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);

    offset = playersOffset = Vector3.zero;
  }

  void LateUpdate()
  {
    if (player == null)
    {
      return;
    }


    Vector3 newOffset = player.CameraOffset();
   
    if (player.AttackOffset() == Vector3.zero)
    {
      playersOffset = Vector3.zero;
      foreach (NetworkedPlayer p in FindObjectsOfType<NetworkedPlayer>())
      {
        if (player == p || !player.isAlive || !p.isAlive)
        {
          continue;
        }

        // Each other live player pulls by its direction divided by its distance; players 2 units
        // east and 4 north give (0.5, 0, 0.25), which is then flattened, normalised and scaled to
        // length 3.
        playersOffset += (p.transform.position - player.transform.position) * (1.0f / (p.transform.position - player.transform.position).sqrMagnitude);
      }
      playersOffset.y = 0.0f;
      playersOffset.Normalize();
      playersOffset *= 3.0f;
      newOffset += playersOffset;
    }

    // The step grows with the squared gap, so large changes close quickly and small ones settle
    // slowly.
    offset = Vector3.MoveTowards(offset, newOffset, Time.deltaTime * (newOffset - offset).sqrMagnitude * 0.5f);//make the offset dirction slowly change to wherever the local player wants it to go


    transform.position = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z)
      + offset;

    PersistentAudioListener.Move(player.transform.position + Vector3.up);
  }
}
