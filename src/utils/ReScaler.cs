using UnityEngine;

namespace utils
{
    /// <summary>
    ///     Fits layouts drawn for one size to the screen. Sizes are in canvas units: the canvas
    ///     scaler's 1024x768 reference with its height matched, so the canvas is 768 high and
    ///     768 * aspect wide.
    /// </summary>
    public static class ReScaler
    {
        private const float CANVAS_HEIGHT = 768f;
        private const float CANVAS_ASPECT = 1024f / 768f;

        private static float canvasWidth
        {
            get { return CANVAS_HEIGHT * Screen.width / Screen.height; }
        }

        public static bool IsApple()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }

        /// <summary>
        ///     1 on screens at least as wide as 4:3; on narrower ones the ratio of their aspect to
        ///     4:3, so kitchen figures shrink with the width.
        /// </summary>
        public static float GetSpecialDimensionRatio()
        {
            return Mathf.Min(1f, (float)Screen.width / Screen.height / CANVAS_ASPECT);
        }

        /// <summary>
        ///     Scales a layout of width x height to fill the canvas: each axis on its own, or, with
        ///     keepAspect, uniformly so that the whole layout stays visible.
        /// </summary>
        public static void Fit(GameObject target, float width, float height, bool keepAspect = false)
        {
            float sx = canvasWidth / width;
            float sy = CANVAS_HEIGHT / height;
            target.transform.localScale = keepAspect ? Vector3.one * Mathf.Min(sx, sy) : new Vector3(sx, sy, 1f);
        }

        /// <summary>
        ///     Scales a kitchen (its 1000x592 background) uniformly so that it covers the canvas.
        /// </summary>
        public static void CalculateScale(GameObject kitchen)
        {
            kitchen.transform.localScale = Vector3.one * Mathf.Max(canvasWidth / 1000f, CANVAS_HEIGHT / 592f);
        }
    }
}
