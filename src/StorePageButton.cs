using UnityEngine;

public class StorePageButton : MonoBehaviour
{
    public void OnClick()
    {
#if UNITY_ANDROID
        var url = "https://play.google.com/store/apps/details?id=com.garsarel.bbhaw";
#elif UNITY_IOS
        var url = "https://itunes.apple.com/us/app/mystic-snowballs/id1238305351";
#elif UNITY_WP8
        var url = "http://www.windowsphone.com/en-us/store/app/mystic-snowballs/a86d33fd-b5ee-4d6b-804d-0d134c11df82";
#else
        Debug.LogError("Platform not accounted for");
        var url = "";
#endif
        Application.OpenURL(url);
    }
}
