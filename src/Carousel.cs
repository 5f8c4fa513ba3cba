/*
 * Hero selection strip over a horizontal ScrollRect. Enabling only flags setup. The next Update
 * fills the entries through Body.PopulateScrollView, focuses the entry matching the saved body id
 * (or else the first) and snaps the scroll there. Disabling destroys every entry, so each enable
 * rebuilds the list, and scrolling focuses the entry nearest the normalised position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Carousel : MonoBehaviour {
    [SerializeField] private CarouselEntry entryProto;
    private List<CarouselEntry> entries;

    private bool doSetup = false;

    private bool firstMove = true;
    private CarouselEntry curEntry;

    private bool isInitialized = false;

    #region MonoBehaviour

    private void OnEnable() {
        doSetup = true;
    }

    private void Update() {
        if (doSetup) {
            doSetup = false;
            if (entries == null) {
                entries = new List<CarouselEntry>();
            }
            Body.PopulateScrollView(this);

            // Setup expects at least one listed hero prefab.
            CarouselEntry defaultEntry = entries[0];

            string selectedBody = Body.SelectedBodyId();
            for (int i = 0; i < entries.Count; i++) {
                CarouselEntry candidate = entries[i];
                if (candidate.part.Id() == selectedBody) {
                    curEntry = candidate;
                    candidate.Focus(false);
                    // Normalised scroll position of entry i; with 5 entries index 2 gives 0.5. A
                    // single entry sits at 0.
                    float normX = entries.Count > 1 ? i * 1f / (entries.Count - 1) : 0f;
                    StartCoroutine(SnapTo(normX));
                    return;
                }
            }
            defaultEntry.Focus(true);
            curEntry = defaultEntry;
            StartCoroutine(SnapTo(0f));
        }
    }

    private void OnDisable() {
        if (entries == null) {
            return;
        }
        foreach(CarouselEntry c in entries) {
            Destroy(c.gameObject);
        }
        entries.Clear();
    }

    #endregion MonoBehaviour

    #region Carousel

    /// <summary>
    /// Locked parts stay in the list but are dimmed.
    /// </summary>
    public void AddEntry(BodyPart b) {
        CarouselEntry adder = entryProto.MakeCopy(b);
        if(b != null && !b.IsUnlocked()) {
            adder.Dim();
        }
        entries.Add(adder);
    }

    /// <summary>
    /// Clamps x to 0..1 and rounds to the nearest index: with 5 entries, x 0.6 gives round(2.4) =
    /// 2. Focus changes only when that index changes.
    /// </summary>
    public void OnCarouselMoved(Vector2 pos) {
        if(entries == null || entries.Count == 0) {
            return;
        }

        pos.x = Mathf.Max(Mathf.Min(1f, pos.x), 0f);

        CarouselEntry ce = entries[(int)Mathf.Round(pos.x * (entries.Count - 1))];
        if(ce != curEntry) {
            if(curEntry != null) {
                curEntry.UnFocus();
            }
            curEntry = ce;
            curEntry.Focus(true);
        }
    }

    /// <summary>
    /// Expects setup to have run so that curEntry is set.
    /// </summary>
    public void SelectCurrentEntry() {
        curEntry.OnClick();
    }

    private IEnumerator SnapTo(float x) {
        yield return new WaitForEndOfFrame();
        GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = x;
    }

    #endregion Carousel
}
