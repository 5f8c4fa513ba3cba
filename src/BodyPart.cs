/*
 * Base for hero parts loaded from Resources/Prefabs/Heroes, keeping each part's unlock state in
 * PlayerPrefs as the int 1 under its id. Start caches that flag in unlocked, while the static
 * IsUnlocked reads PlayerPrefs on every call. Unlock writes the key and then checks the collection
 * achievement. Random creation skips the ids in randomBlacklist.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyPart : MonoBehaviour {
    [SerializeField] protected string id;
    public string characterName;
    public string characterPower;
    public bool unlisted;

    protected bool unlocked;

    /// <summary>
    /// The random pickers never choose these ids, and they never make AreAllUnlocked false.
    /// </summary>
    private static string[] randomBlacklist = {"mcbody", "aiBody", "mchead", "aiHead"};

    #region MonoBehavior

    private void Awake() {
    }

    private void Start() {
        // A missing key counts as locked, as does any stored value other than 1.
        if(PlayerPrefs.HasKey(id)) {
            unlocked = PlayerPrefs.GetInt(id) == 1;
        }else {
            unlocked = false;
        }
    }

    #endregion MonoBehavior

    #region BodyPart

    public static BodyPart CreateRandom() {
        BodyPart p = null;
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(BodyPart));
        List<int> availableIndices = new List<int>();
        List<string> blacklist = new List<string>(randomBlacklist);
        for(int i = 0; i < objs.Length; i++) {
            if (!blacklist.Contains(((BodyPart)objs[i]).id)) {
                availableIndices.Add(i);
            }
        }
        // Random.Range with ints excludes its upper bound, so every entry of availableIndices can
        // be picked.
        p = Instantiate(objs[availableIndices[UnityEngine.Random.Range(0, availableIndices.Count)]]) as BodyPart;
        Resources.UnloadUnusedAssets();
        p.name = "RandomBodyPart";
        return p;
    }


    /// <summary>
    /// Like CreateRandom, but it offers only parts that are still locked and returns null when none
    /// remain.
    /// </summary>
    public static BodyPart CreateUniqueRandom() {
        BodyPart p = null;
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(BodyPart));
        List<int> availableIndices = new List<int>();
        List<string> blacklist = new List<string>(randomBlacklist);
        for (int i = 0; i < objs.Length; i++) {
            if (!blacklist.Contains(((BodyPart)objs[i]).id) && !IsUnlocked(((BodyPart)objs[i]).id)) {
                availableIndices.Add(i);
            }
        }
        if (availableIndices.Count == 0) {
            return null;
        }
        p = Instantiate(objs[availableIndices[UnityEngine.Random.Range(0, availableIndices.Count)]]) as BodyPart;
        Resources.UnloadUnusedAssets();
        p.name = "RandomBodyPart";
        return p;
    }

    /// <summary>
    /// Applies the same filter as CreateUniqueRandom, so it returns true exactly when
    /// CreateUniqueRandom would return null.
    /// </summary>
    public static bool AreAllUnlocked() {
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(BodyPart));
        List<string> blacklist = new List<string>(randomBlacklist);
        for (int i = 0; i < objs.Length; i++) {
            if (!blacklist.Contains(((BodyPart)objs[i]).id) && !IsUnlocked(((BodyPart)objs[i]).id)) {
                return false;
            }
        }
        return true;
    }

    public string Id() {
        return id;
    }

    public bool IsUnlocked() {
        return IsUnlocked(id);
    }

    public static bool IsUnlocked(string id) {
        if (PlayerPrefs.HasKey(id)) {
            return PlayerPrefs.GetInt(id) == 1;
        }
        return false;
    }

    public void Unlock() {
        unlocked = true;
        PlayerPrefs.SetInt(id, 1);
        UnlockAchievementCheck();
    }

    /// <summary>
    /// Counts every loaded listed part, bodies and other part types alike, whose key holds 1. Ten
    /// or more unlocks the FASHION achievement.
    /// </summary>
    private void UnlockAchievementCheck() {
        int numUnlocked = 0;
        Object[] objs = Resources.LoadAll("Prefabs/Heroes", typeof(BodyPart));
        foreach (BodyPart p in objs) {
            if (!p.unlisted && PlayerPrefs.HasKey(p.id) && PlayerPrefs.GetInt(p.id) == 1) {
                numUnlocked++;
            }
        }
        Resources.UnloadUnusedAssets();

        if(numUnlocked >= 10) {
            GameServiceManager.Instance.UnlockAchievement(AchievementType.FASHION);
        }
    }

    /// <summary>
    /// Base parts cannot be selected; Body overrides this.
    /// </summary>
    public virtual bool Select() {
        return false;
    }

    public Color GetGibsColor() {
        return Color.red;
    }

    /// <summary>
    /// Disables only the Animator on this object, if it has one; Body.ResumeAnimations goes through
    /// NetworkedPlayer instead.
    /// </summary>
    public void StopAnimations() {
        Animator anim = gameObject.GetComponent<Animator>();
        if (anim != null) {
            anim.enabled = false;
        }
    }

    #endregion BodyPart
}
