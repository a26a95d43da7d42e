/*
 * Keeps a UI element from hanging below the bottom of the screen: each frame it projects its
 * corners through the world camera of the outermost parent Canvas and, while the bottom edge lies
 * below screen y 0, raises its anchored position by one unit, optionally logging the screen rect.
 */
using System.Linq;
using UnityEngine;

public class UIOverlaysPositioningMarkScript : MonoBehaviour {
    private Canvas currentCanvas;
    public bool turnlog = false;
    private RectTransform rectTransf;


    private void Update () {
        if (currentCanvas == null) {
            currentCanvas = GetComponentsInParent<Canvas>().Last();
        }
        if (rectTransf == null) {
            rectTransf = transform as RectTransform;
        }
        Rect rectMarkBounds = GetScreenCoordinates(rectTransf);
        if (turnlog) {
            Debug.Log(rectMarkBounds);
        }
        if (rectMarkBounds.min.y < 0f) {
            rectTransf.anchoredPosition += Vector2.up;
        }
    }

    public Rect GetScreenCoordinates(RectTransform uiElement)
    {
        Vector3[] worldCorners = new Vector3[4];
        uiElement.GetWorldCorners(worldCorners);

        // Corner 0 is bottom-left and corner 2 top-right, so width and height are their
        // screen-space differences; the Canvas must have a worldCamera for this projection.
        return new Rect(
            currentCanvas.worldCamera.WorldToScreenPoint(worldCorners[0]).x,
            currentCanvas.worldCamera.WorldToScreenPoint(worldCorners[0]).y,
            currentCanvas.worldCamera.WorldToScreenPoint(worldCorners[2]).x - currentCanvas.worldCamera.WorldToScreenPoint(worldCorners[0]).x,
            currentCanvas.worldCamera.WorldToScreenPoint(worldCorners[2]).y - currentCanvas.worldCamera.WorldToScreenPoint(worldCorners[0]).y);
    }
}
