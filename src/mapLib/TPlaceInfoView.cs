/*
 * Forwards initTaskPanel to the TPlaceInfo found in the nested prefab's instance, which is looked
 * up again after each instanceUpdated.
 */
using app;
using Engine;
using Zenject;

namespace mapLib
{
    class TPlaceInfoView : NestedPrefab
    {
        TPlaceInfo _placeInfo;

        protected override void instanceUpdated()
        {
            _placeInfo = instance.GetComponentInChildren<TPlaceInfo>();
        }

        public void initTaskPanel()
		{
			_placeInfo.initTaskPanel();
		}
    }
}
