/*
 * Places the player marker on the level map and moves it between level locations. The start
 * position comes from a given location; without one, the marker is set beside the first or last
 * location. updateState presses a target level's location only when that level is within every
 * visibility cap, and gotoLevel tweens the player there while a fire effect shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using app;
using Models;
using app.Components;
using engine = Engine;
using Engine;

namespace mapLib
{
	public class TAutobusZonesController : ZonesController
	{
		[Inject]
		private IMUser _user;

		[Inject]
		private IUnlocksAll _unlocksAll;

		TLocation _location;
		public TAutobusZonesController (TFloorFactory floorFactory, ILog log, TMapNavigator mapNavigator) : base (floorFactory, log, mapNavigator)
		{
		}

		public override void setStartPlayerPosition() 
		{
			if (_startLocation == null)
			{
				TLocation location = _map.getLevel(app.Game.instance.user.currentLevelId);
				_map.playerZone.startLocation = location;
			}
			setStartPosition(_startLocation);
		}

		public override void setStartPlayerPosition (TLocation location)
		{
            setStartPosition(location);
		}

        private void setStartPosition(TLocation location)
        {
            if (location != null)
            {
                _location = location;
                // The floor and location ids are recorded before the marker is moved.
                TFloor floor = this.getFloorByLevel(location);
                _player.currentFloorID = floor.id;
                _player.currentLocationID = location.id;
                _player.updatePostion(_location.position);
            }
            else
            {
                List<TLocation> locations = _map.locations;
                // With no location, the marker goes 10 units left of the first location when
                // arriving from the lower floor, else 10 units right of the last.
                if (_fromLowerFloor)
                    _player.updatePostion(locations[0].position + Vector3.left * 10);
                else
                    _player.updatePostion(locations[locations.Count-1].position + Vector3.right * 10);
            }
        }

		/// <summary>
		/// Linear search; returns null when no location has the id.
		/// </summary>
		private TLocation getLocationById (int id)
		{
			foreach (TLocation loc in _map.locations) 
			{
				if (loc.id == id)
					return loc;
			}
			return null;
		}

		public override void updateState (bool needGoToLevel)
		{
			if(needGoToLevel)
			{
				// The lowest cap wins: zone max 40, user level 25, post block 30, unlock block 28
				// gives 25, so goToLevel 27 is not pressed.
				int lastVisibleLevel = Mathf.Min(_zones[_zones.Count-1].maxLevel, _user.level, _user.postBlockLevel, _user.unlockBlockLevel);
				if (goToLevel <= lastVisibleLevel)
				{
					TLocation goToLocation = getLocationById(goToLevel);
					if (goToLocation != null)
						goToLocation.fakePressOnLocation();
				}
			}
		}

		public override void gotoLevel(TLocation location, System.Action onMove = null)
		{

            // Only a "difficult" attribute equal to 1 selects the hard fire flag.
            bool fireAnim = utils.XmlDataAdapter.hasOwnProperty(location.location.xml, "difficult") && utils.XmlDataAdapter.attrAsInt(location.location.xml, "difficult") == 1;

            // At the current location or on a bonus level nothing moves, but onMove still runs
            // below.
            if (_location != location && !location.isBonusLevel)
			{
				_location = location;
				bool ifire;
				ifire = fireAnim ? location.fireHardVisible = true : location.fireVisible = true;
                Vector3 pos = (TMapView.instance != null) ? TMapView.instance.openedDoorPosition(location.id): location.position;
                if (TMapView.instance == null)
					TMap.startLevel = goToLevel;
				// The fire flag set above is cleared when the tween ends, before onMove runs.
				_player.startTween(pos,()=> { 
					bool ifalse;
					ifalse = fireAnim ? location.fireHardVisible = false : location.fireVisible = false;
					WindowModelHelper.safeCall (onMove);
				});
				return;
			}
			WindowModelHelper.safeCall (onMove);
		}        
	}	
}
