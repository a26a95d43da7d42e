/*
 * Positions a horizontal map ScrollRect in response to a scroll request. NextMap and PrevMap jump
 * to the left or right end and set the presenter's scrollDirection back to None, which consumes
 * the request. Up and Down do nothing. ToActiveFloor and CenterLevel find the door for the user's
 * current level and turn its x offset inside the content into a normalized scroll position.
 */
using System;
using Kitchen;
using Models;
using UnityEngine;
using UnityEngine.UI;


namespace Customization.restaurant
{
    public class MainMenuCustomizer : IMainMenuCustomizer
    {
        public MainMenuCustomizer()
        {
        
        }

        public float getMapNormalizedPosition(ScrollRect mapContainer)
        {
            return mapContainer.horizontalNormalizedPosition;
        }

        public void scrollMap(ScrollMapDirection scrollDirection, int activeFloorIndex, ScrollRect mapContainer, IMainMenuPresenter presenter, TPlayer player, IMUser user)
        {
            switch (scrollDirection)
            {
                case ScrollMapDirection.Up:
                    {
                        break;
                      }
                case ScrollMapDirection.Down:
                    {
                        break;
                    }
                case ScrollMapDirection.NextMap:
                    {
                        // Rebuilds canvas layout first, so the content size is current when the
                        // normalized position is applied.
                        Canvas.ForceUpdateCanvases();
                        mapContainer.horizontalNormalizedPosition = 0.0f;
                        // Setting None makes this a one-shot jump; None matches no case in this
                        // switch, so later calls do nothing.
                        presenter.scrollDirection = ScrollMapDirection.None;
                        break;
                    }
                case ScrollMapDirection.PrevMap:
                    {
                        Canvas.ForceUpdateCanvases();
                        mapContainer.horizontalNormalizedPosition = 1.0f;
                        presenter.scrollDirection = ScrollMapDirection.None;
                        break;
                    }
                case ScrollMapDirection.ToActiveFloor:
                case ScrollMapDirection.CenterLevel:
                {
                    // Uses user.currentLevelId, not activeFloorIndex; when no matching door
                    // exists, the map is not moved.
                    Transform mainLocation = getLocation(mapContainer, user.currentLevelId);

                    if (mainLocation != null)
                    {
                        // Widths are measured in the reference resolution units of the first
                        // CanvasScaler found in the scene.
                        var canvasScaler = UnityEngine.Object.FindObjectOfType<CanvasScaler>();

                        var screenWidth = canvasScaler.referenceResolution.x;

                        Transform content = mapContainer.transform.GetChild(0);

                        Vector3 pos = content.InverseTransformPoint(mainLocation.position);

                        // Shifts the target left by one reference width and clamps it at 0.
                        // Example: a door at x=2500 with width 1000 gives 1500; with content width
                        // 4000 the scrollable space is 3000, so the position is 0.5.
                        pos.x -= screenWidth;

                        if (pos.x < 0)
	                    {
	                        pos.x = 0;
	                    }

                        var hspace = content.GetWidth() - screenWidth;
                        // Content no wider than the reference width has nothing to scroll, so the
                        // division is skipped and 0 is used.
                        var normalizedPos = hspace > 0 ? pos.x/hspace : 0;

                        mapContainer.horizontalNormalizedPosition = normalizedPos;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first TFloorView among the map's children whose index equals
        /// activeFloorIndex, or null.
        /// </summary>
        private static TFloorView getFloor(ScrollRect mapContainer, int activeFloorIndex)
        {
            TFloorView[] components =
                ((Component) mapContainer).transform.GetComponentsInChildren<TFloorView>();

            return Array.Find(components, x => x.index == activeFloorIndex);
        }

        /// <summary>
        /// Looks for a door with this exact location id and falls back to locationId - 1. Returns
        /// null if neither exists.
        /// </summary>
        private static Transform getLocation(ScrollRect mapContainer, int locationId)
        {
            var doors = ((Component)mapContainer).transform.GetComponentsInChildren<Door>();

            var location = Array.Find(doors, x => x.locationId == locationId);
            if (location == null)
            {
                location = Array.Find(doors, x => x.locationId == locationId - 1);
            }

            return location ? location.transform : null;
        }
    }
}
