/*
 * Hosts window views under an ordered array of layer transforms set in the inspector. insertWindow
 * puts a WindowInfo on the view that points back to its Window, then parents the view into the
 * chosen layer. It enables that layer's Image for any layer but 0 and shifts the view's sorting
 * orders by the layer canvas's sortingOrder. removeWindow turns the Image off again when the
 * window is the layer's last child, then destroys the view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Engine
{
    /// <summary>
    ///     Implementation of UIView interface for MonoBehaviour
    /// </summary>
    public class UIView : MonoBehaviour, IUIView
    {
        [SerializeField]
        private RectTransform uiRoot;
        [SerializeField]
        private RectTransform[] layers;

        public int layerCount { get { return layers.Length; } }

        public void insertWindow(Window window, int layer)
        {
            var view = window.view.getGameObject();
            view.AddComponent<WindowInfo>().window = window;
            var layerTransform = getLayer(layer);
            // Passing false for worldPositionStays keeps the view's local layout relative to the
            // new parent.
            view.transform.SetParent(layerTransform, false);

            // Layer 0 leaves its Image alone; any other layer must carry an Image, which is
            // enabled here.
            if (layer != 0) {
                var image = layerTransform.GetComponent<Image>();
                image.enabled = true;
            }

            SortingOrderAdjuster.adjustOrdersInView(window.view.getGameObject(), getLayerBaseOrder(layerTransform));
        }

        public void removeWindow(Window window)
        {
            var view = window.view.getGameObject();
            var layer = view.transform.parent;
            // Checked before Destroy, which only takes effect at the end of the frame, so the view
            // still counts as a child; a count of 1 means this is the layer's last window.
            if (layer.childCount == 1)
            {
                var image = layer.GetComponent<Image>();
                if (image != null)
                {
                    image.enabled = false;
                }
            }
            Destroy(view);
        }

        /// <summary>
        /// Example with 5 layers: if layers 0 and 2 have children, a negative index gives layer 3.
        /// If layer 4 has children, the window stays on 4. If no layer has children,
        /// getLastBusyIndex returns 0 and the window goes to layer 1.
        /// </summary>
        private RectTransform getLayer(int layer)
        {
            if (layer >= 0) {
                return layers[layer];
            }
            var lastBusyIndex = getLastBusyIndex();
            if (lastBusyIndex == layers.Length - 1) {
                return layers[lastBusyIndex];
            }
            return layers[lastBusyIndex + 1];
        }

        /// <summary>
        /// Returns 0 both when only layer 0 has children and when every layer is empty.
        /// </summary>
        private int getLastBusyIndex()
        {
            for (var i = layers.Length - 1; i >= 0; i--)
            {
                if (layers[i].childCount > 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// A layer without a Canvas uses base order 0.
        /// </summary>
        private int getLayerBaseOrder(Transform layer)
        {
            var canvas = layer.GetComponent<Canvas>();
            if (canvas != null)
            {
                return canvas.sortingOrder;
            }
            return 0;
        }

        Transform IUIView.transform {
            get { return this.transform; }
        }
    }
}
