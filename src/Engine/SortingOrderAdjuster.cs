using UnityEngine;

namespace Engine
{
    /// <summary>
    ///     Moves the sorting orders inside a window's view up by its layer's base order, so the view
    ///     draws above the layers below.
    /// </summary>
    public static class SortingOrderAdjuster
    {
        public static void adjustOrdersInView(GameObject view, int baseOrder)
        {
            foreach (var canvas in view.GetComponentsInChildren<Canvas>(true))
            {
                canvas.sortingOrder += baseOrder;
            }
            foreach (var renderer in view.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingOrder += baseOrder;
            }
        }
    }
}
