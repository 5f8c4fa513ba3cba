using UnityEngine;

public class CaptureManager : MonoBehaviour {
    private static CaptureManager cm;

    private static bool hasCapture = false;
    private static bool hasGoodCapture = false;
    [SerializeField] private Texture2D lastCapture;

    private void Awake() {
        DontDestroyOnLoad(gameObject);
        cm = this;

        Reset();
    }

    public static void Reset() {
        hasCapture = hasGoodCapture = false;
    }

    public static void Captured() {
        hasCapture = true;
    }

    public static void CapturedGood() {
        hasCapture = hasGoodCapture = true;
    }

    public static bool HasCapture() {
        return hasCapture;
    }

    public static bool HasGoodCapture() {
        return hasGoodCapture;
    }

    public static void SaveCapture(RenderTexture target) {
        if (cm == null || target == null) {
            return;
        }

        if (cm.lastCapture != null) {
            Destroy(cm.lastCapture);
        }

        cm.lastCapture = new Texture2D(target.width, target.height, TextureFormat.ARGB32, true);

        Rect regionToRead = new Rect(0, 0, target.width, target.height);

        RenderTexture.active = target;
        cm.lastCapture.ReadPixels(regionToRead, 0, 0, true);
        cm.lastCapture.Apply();

        RenderTexture.active = null;
    }

    public static void Share(ShareType shareType = ShareType.MORE) {     
        if(cm == null || cm.lastCapture == null || !HasCapture()) {
            return;
        }

        string shareMessage = string.Empty;
        #if UNITY_ANDROID

        //set google play url 

        shareMessage = "https://play.google.com/store/apps/details?id=com.garsarel.bbhaw";
        #endif

        if (shareType == ShareType.MORE) {
            UM_ShareUtility.ShareMedia("Block Battles: Heroes at War",
               "I just did battle in Block Battles: Heroes at War!" + System.Environment.NewLine + "#BlockBattles #HeroesAtWar #GarsaRel" + System.Environment.NewLine + shareMessage, cm.lastCapture);
        }else if(shareType == ShareType.FACEBOOK) {
            UM_ShareUtility.FacebookShare("I just did battle in Block Battles: Heroes at War!" + System.Environment.NewLine + "#BlockBattles #HeroesAtWar #GarsaRel" + System.Environment.NewLine + shareMessage, cm.lastCapture);
        } else if (shareType == ShareType.TWITTER) {
            UM_ShareUtility.TwitterShare("I just did battle in Block Battles: Heroes at War!" + System.Environment.NewLine + "#BlockBattles #HeroesAtWar #GarsaRel" + System.Environment.NewLine + shareMessage, cm.lastCapture);
        }
    }
}
