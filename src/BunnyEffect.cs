/*
 * Flies a pooled projectile in an arc from shooter to target, then spawns an explosion where it
 * lands and plays the sound. While the target stays alive, the flight tracks its current position.
 */
using UnityEngine;
using System.Collections;

public class BunnyEffect : MonoBehaviour {
    [SerializeField] private GameObject projectile;
    [SerializeField] private GameObject explosion;
    [SerializeField] private AnimationCurve arc;
    [SerializeField] private AudioSource explosionSound;

    #region BunnyEffect

    public void DoEffect(NetworkedPlayer target, NetworkedPlayer shooter) {
        if (target != null && shooter != null && target.isAlive && shooter.isAlive) {
            StartCoroutine(EffectCoroutine(target, shooter));
        }
    }

    private IEnumerator EffectCoroutine(NetworkedPlayer target, NetworkedPlayer shooter) {
        if (target == null || shooter == null || !target.isAlive || !shooter.isAlive) {
            yield break;
        }
        Vector3 endPos = target.transform.position;
        Vector3 startPos = shooter.transform.position;
        Vector3 heightOffset = Vector3.up * 0.5f;
        Vector3 curPos = startPos;
        
        float t = 0f;

        GameObject proj = ObjectPoolManager.CreatePooled(projectile, startPos + heightOffset, Quaternion.LookRotation(endPos - startPos));

        // t grows 1.2 per second, so the flight lasts about 0.83 seconds; Lerp clamps t, so the
        // last frame lands exactly on endPos.
        while(t < 1f) {
            // Waiting first leaves the projectile at its spawn point for the first frame.
            yield return new WaitForEndOfFrame();

            if(target != null && target.isAlive) {    // If target dies on the way to them, carry on to where they last were
                endPos = target.transform.position;
            }

            t += Time.deltaTime * 1.2f;

            curPos = Vector3.Lerp(startPos, endPos, t);

            float totalDist = Vector3.Distance(startPos, endPos);
            float curDist = Vector3.Distance(startPos, curPos);

            // curDist / totalDist equals the clamped t, so the curve is sampled from 0 to 1; a
            // curve value of 1 lifts the projectile 6.5 units.
            heightOffset = (arc.Evaluate(curDist / totalDist) * 6f + 0.5f) * Vector3.up;

            proj.transform.position = curPos + heightOffset;
        }

        ObjectPoolManager.DestroyPooled(proj);
        ObjectPoolManager.CreatePooled(explosion, curPos + heightOffset, Quaternion.identity);
        if(explosionSound != null) {
            explosionSound.Play();
        }
    }

    #endregion BunnyEffect
}
