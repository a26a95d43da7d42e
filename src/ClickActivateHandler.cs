/*
 * On start, makes this object's Graphic a raycast target so it can receive clicks, if it sits
 * under a Canvas and is active and enabled, and gives that nearest Canvas a GraphicRaycaster if it
 * has none.
 */
using UnityEngine;
using UnityEngine.UI;


public class ClickActivateHandler : MonoBehaviour
{
    void Start () {
        Canvas currentCanvas = transform.GetComponentInParent<Canvas>();
        if (currentCanvas == null) {
            return;
        }

        Graphic currentGraphic = GetComponent<Graphic>();
        if (currentGraphic == null) {
            return;
        }
        if (!currentGraphic.gameObject.activeSelf || !currentGraphic.enabled) {
            return;
        }
        currentGraphic.raycastTarget = true;

        if (currentCanvas.GetComponent<GraphicRaycaster>() == null) {
            currentCanvas.gameObject.AddComponent<GraphicRaycaster>();
        }
    }
}
