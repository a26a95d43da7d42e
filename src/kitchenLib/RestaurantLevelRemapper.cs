/*
 * Points the main game view's item, player and guest layers at this level's transforms. It
 * rescales the level object once, in Start.
 */
namespace kitchenLib
{
    using UnityEngine;
    using UnityEngine.UI;

    public class RestaurantLevelRemapper : MonoBehaviour
    {
        public Transform BackLayer;
        public Transform FrontLayer;
        public Transform GuestsLayer;
        public Transform PlayerPersonLayer;
        public Transform ClockHolder;
        private const float BG_DEFAULT_WIDTH = 1000f;
        private const float BG_DEFAULT_HEIGHT = 592f;
        private const float CANVAS_SCALER_WIDTH = 1024f;
        private const float CANVAS_SCALER_HEIGHT = 768f;

        /// <summary>
        /// Overwrites entries 0 and 1 of itemLayers, so that array must already hold at least two
        /// slots.
        /// </summary>
        public void Remap(Kitchen.MainGameView main)
        {
            main.itemLayers[0] = this.BackLayer;
            main.itemLayers[1] = this.FrontLayer;

            main.persLayer = this.PlayerPersonLayer;
            main.guestsLayer = this.GuestsLayer;
        }

        /// <summary>
        /// The scale is computed once, when the component first starts.
        /// </summary>
        private void Start()
        {
            CalculateScaleForDefferentResolutions();
        }

        private void CalculateScaleForDefferentResolutions()
        {
            utils.ReScaler.CalculateScale(base.gameObject);
        }
    }
}
