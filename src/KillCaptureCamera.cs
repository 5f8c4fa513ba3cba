/*
 * Static capture helper that aims the camera's parent at the target from the given position and
 * pulls the camera back by their distance. It turns the parent about world y in 30-degree steps
 * while a ray on layer mask 1024 is blocked. It then renders, which updates the camera's target
 * texture, and reports the capture to CaptureManager. Ordinary captures are skipped once a good
 * one exists.
 */
using UnityEngine;

public class KillCaptureCamera : MonoBehaviour {

    private Camera camera;

    private static KillCaptureCamera kcc;

    void Awake() {
        kcc = this;
        camera = GetComponent<Camera>();
    }

    public static void Capture( Vector3 position, Vector3 target, bool good ) {
        if ( kcc == null || (!good && CaptureManager.HasGoodCapture()) ) {
            return;
        }

        if ( kcc.camera != null ) {
            kcc.transform.parent.position = target;
            kcc.transform.parent.forward = (target - position).normalized;
            
            kcc.transform.localPosition = new Vector3(0f, 0f, -(target - position).magnitude);
            int rotations = 0;
            // The ray starts 5 units behind the camera and runs its distance plus 5; there are at
            // most 12 turns (360/30).
            while ( Physics.Raycast( kcc.transform.position - kcc.transform.forward*5, kcc.transform.forward, Mathf.Abs(kcc.transform.localPosition.z) + 5, 1024 ) && rotations < 360/30 ) {
                kcc.transform.parent.Rotate( new Vector3(0f, 30f, 0f), Space.World );
                ++rotations;
            }
            
            kcc.camera.Render();


            if ( good ) CaptureManager.CapturedGood();
            else CaptureManager.Captured();
        }
    }

    public static void SaveCapture() {
        if ( kcc != null ) {
            CaptureManager.SaveCapture( kcc.camera.targetTexture );
        }
    }
}
