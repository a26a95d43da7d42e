/*
 * Watches this RectTransform against the UIOverlaysPositioningMarkScript objects under the
 * outermost Canvas. Each frame, the first active mark whose world rect overlaps this one, as
 * judged by RectTransformUtils.Intersect, is raised by one unit of anchored position, so it creeps
 * up frame by frame until the overlap ends. The mark list is rebuilt every half second by a
 * coroutine, or on the next frame when the serialized update flag is ticked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIOverlaysPositioningFixScript : MonoBehaviour {
    private List<UIOverlaysPositioningMarkScript> marks = new List<UIOverlaysPositioningMarkScript>();
    private WaitForSeconds waitTime = new WaitForSeconds(0.5f);
    private bool alpha = false;
    private CanvasGroup alphaHolder;
    [SerializeField]
    private bool update = false;
    private Canvas baseCanvas;

    void Start () {
        StartCoroutine(Check());
    }

    private void Init() {
        marks.Clear();
        // GetComponentsInParent lists the nearest Canvas first, so Last() picks the root Canvas;
        // passing true also collects inactive ones.
        baseCanvas = (transform as RectTransform).GetComponentsInParent<Canvas>(true).Last();
        UIOverlaysPositioningMarkScript[] s = baseCanvas.GetComponentsInChildren<UIOverlaysPositioningMarkScript>(true);
        marks.AddRange(s);
    }

    private IEnumerator Check() {
        // Until the first scan after this one-frame wait plus 0.5 seconds, marks is empty and
        // Update finds nothing to move.
        yield return null;
        while (true) {
            yield return waitTime;
            Init();
        }
    }

    private Rect FromFourPoints(Vector3[] points) {
        // GetWorldCorners puts bottom-left at index 0 and top-right at index 2, so corners (10,20)
        // and (110,70) give a rect at (10,20) sized 100 by 50.
        return new Rect(new Vector2(points[0].x, points[0].y), new Vector2(points[2].x - points[0].x, points[2].y - points[0].y));
    }

    private void Update () {
        if (update) {
            Init();
            update = false;
        }
        foreach (var mark in marks) {
            if (mark == null || !mark.gameObject.activeInHierarchy) {
                continue;
            }
            Vector3[] baseCorners = new Vector3[4];
            (transform as RectTransform).GetWorldCorners(baseCorners);

            Vector3[] markCorners = new Vector3[4];
            (mark.transform as RectTransform).GetWorldCorners(markCorners);

            Rect baseRect = FromFourPoints(baseCorners);
            Rect markRect = FromFourPoints(markCorners);

            if (mark != null && mark.gameObject.activeInHierarchy && RectTransformUtils.Intersect(baseRect, markRect)) {
                Fixme(mark);
                // Only one mark moves per frame, and UnFixme is skipped on frames with an overlap.
                return;
            }
        }
        UnFixme();
    }

    private void Fixme(UIOverlaysPositioningMarkScript mark) {
        if (alpha) {
            if (alphaHolder == null) {
                alphaHolder = GetComponent<CanvasGroup>();
            }
            if (alphaHolder.alpha != 0.5f) {
                alphaHolder.alpha = 0.5f;
            }
        } else {
            (mark.transform as RectTransform).anchoredPosition += Vector2.up;
        }
    }

    private void UnFixme() {
        if (alpha) {
            if (alphaHolder == null) {
                alphaHolder = GetComponent<CanvasGroup>();
            }
            if (alphaHolder.alpha != 1) {
                alphaHolder.alpha = 1;
            }
        }
    }
}
