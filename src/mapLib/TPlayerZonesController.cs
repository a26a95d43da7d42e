/*
 * Moves the player marker across a map of stacked floors: it walks along a floor and climbs or
 * descends stairs one floor at a time toward a clicked floor position or a level's door. Requests
 * arrive from zone click events, updateState or gotoLevel and go through onFloorClick, which may
 * first jump the player near the target with teleportationPlayer and then starts a tween.
 * onTweenComplete chains the next step (useStair, stairOut, goToStair, goToFloorPosition)
 * according to _nextMoveType until it becomes WAIT. The steps share _currentFloor, _nextMoveType,
 * _finishFloorID, _finishX and _newX, and new requests are ignored unless _nextMoveType is WAIT.
 */
using System;
using UnityEngine;
using Zenject;
using Models;
using Engine;

namespace mapLib{
	public class TPlayerZonesController:ZonesController{
		/// <summary>
		/// Step to run when the current tween finishes; WAIT means the player is idle and can take
		/// a new request.
		/// </summary>
		private enum NextMoveType{
			MOVE_IN_FLOOR,
			UP_ON_STAIR,
			DOWN_ON_STAIR,
			GO_TO_STAIR,
			STAIR_OUT_CURRENT_FLOOR,
			STAIR_OUT_UP_FLOOR,
			WAIT,
		}

		[Inject]
		private IMUser _user;

		[Inject]
		private IUnlocksAll _unlocksAll;

		private TLocation _location;
		/// <summary>
		/// Returns -1 while no floor is current, the same value the player's floor id takes when it
		/// is outside the shown floors.
		/// </summary>
		public int currentFloorId { get { return _currentFloor != null ? _currentFloor.id : -1; } }
		private TFloor _currentFloor;

		private string levelNumber;
		private NextMoveType _nextMoveType;
		/// <summary>
		/// Together with _finishFloorID, the destination of a multi-floor trip; stairOut sets
		/// _finishFloorID to -1 once that floor is reached.
		/// </summary>
		private float _finishX;
		private int _finishFloorID;
		/// <summary>
		/// When true, onTweenComplete switches to WAIT, hides the pointer and sets the idle
		/// animation.
		/// </summary>
		private bool _setWaitAfterComplete;
		private float _newX;
		private float _newY;
		/// <summary>
		/// Callback held until the walk ends and run from the WAIT branch of onTweenComplete.
		/// </summary>
		private Action _onGoToLevel;

		public TPlayerZonesController(TFloorFactory floorFactory, ILog log, TMapNavigator mapNavigator):base(floorFactory, log, mapNavigator){
		}

		public override void init(TMap map, TLocation startLoc){
			base.init(map, startLoc);
			// Every zone's OnChanged is routed to onInnerObjectsClicked, so escalator and floor
			// clicks can start moves.
			for (var i = 0; i < _zones.Count; i++){
				var zone = _zones[i];
				zone.OnChanged += onInnerObjectsClicked;
			}
		}
		public override void setStartPlayerPosition(){
			setStartPosition(_startLocation);
		}
		public override void setStartPlayerPosition(TLocation location){
			setStartPosition(location);
		}
		/// <summary>
		/// The player is hidden first and shown again only once placed. On the unlock-block level
		/// with an active unlock it stands at the stairs; right after the tutorial it stands at
		/// this location's door x; otherwise it stands at the opened door. With a null location
		/// only checkNeedAddPlayer places it.
		/// </summary>
		private void setStartPosition(TLocation location){
			_player.isAvailable = false;
			if (location != null){
				_user.currentLevelId = location.id;
				_currentFloor = getFloorByLevel(location);
				if (_user.unlockBlockLevel == location.id && _unlocksAll.activedUnlock != null){
					_player.updatePostion(new Vector3(_currentFloor.stairsPos.x, _currentFloor.stairsPos.y));
				} else if (isTutorialLevelEnded) {
					isTutorialLevelEnded = false;
					_player.updatePostion(new Vector3(_currentFloor.getDoorPositionByLocationId(location.id), _currentFloor.getOpenedDoorPosition().y));
				}else{
					_player.updatePostion(_currentFloor.getOpenedDoorPosition());
				}
				_player.isAvailable = true;
				_player.currentFloorID = _currentFloor.id;
			}
			_nextMoveType = NextMoveType.WAIT;
			checkNeedRemovePlayer();
			checkNeedAddPlayer();
		}

		private void checkNeedRemovePlayer(){
			// A mismatch between the player's floor id and _currentFloor clears the floor, so
			// checkNeedAddPlayer re-places the player.
			if (_currentFloor != null && _player.currentFloorID != _currentFloor.id){
				_player.isAvailable = false;
				_currentFloor = null;
			}
		}
		private void checkNeedAddPlayer(){
			if (_currentFloor == null){
				// Id -1 puts the player at the bottom floor's stairs x, one floor height below
				// that floor, while its id stays -1.
				if (_player.currentFloorID == -1){
					_currentFloor = getFloorById(_floorsFrom);
					_player.updatePostion(new Vector3(_currentFloor.stairsPos.x, _currentFloor.floorYPos - _currentFloor.floorHeight));
					_player.isAvailable = true;
					_player.currentFloorID = -1;
				} else {
					UpdateGirlPos();
					_player.isAvailable = true;
				}

			} else {
				_player.updatePostion(new Vector3(_player.currentPosition.x, _currentFloor.floorYPos));
				_player.isAvailable = true;
			}
		}

		/// <summary>
		/// An id at or below _floorsFrom selects the bottom floor, any other id the top floor. The
		/// x is the opened door's; if that is 0, it falls back to the door with the lowest key on
		/// the bottom floor or the highest key on the top floor, e.g. keys 3, 5, 7 give door 3 at
		/// the bottom.
		/// </summary>
		private void UpdateGirlPos(){			
			if (_floorsFrom >= _player.currentFloorID){
				_currentFloor = getFloorById(_floorsFrom);
				float x = _currentFloor.getOpenedDoorPosition().x;
				if (x == 0){					
					int doorID = int.MaxValue;
					foreach (var item in _currentFloor.doors)
						doorID = Math.Min(doorID, item.Key);
					
					x = _currentFloor.doors[doorID];
				}
				_player.updatePostion(new Vector3(x, _currentFloor.floorYPos, 0));
			} else {
				_currentFloor = getFloorById(_floorsTo);
				float x = _currentFloor.getOpenedDoorPosition().x;
				if (x == 0){
					int doorID = int.MinValue;
					foreach (var item in _currentFloor.doors)
						doorID = Math.Max(doorID, item.Key);
					
					x = _currentFloor.doors[doorID];
				}
				_player.updatePostion(new Vector3(x, _currentFloor.floorYPos, 0));
			}
		}
		// слушает событие клика по нумерации или дверям на этаже
		private void onFloorClick(int id, float x){
			// Clicks during a move are dropped.
			if (_nextMoveType != NextMoveType.WAIT)
				return;			
			setPointer(id, x);			
			// This may change _currentFloor and set DOWN_ON_STAIR, which the branches below rely
			// on.
			teleportationPlayer(id);			
			if (_currentFloor != null && _currentFloor.id == id) {
				// Teleportation left the player at the top of the stairs, so it must descend
				// before walking.
				if (_nextMoveType == NextMoveType.DOWN_ON_STAIR) {
					_finishX = x;
					_finishFloorID = id;
					useStair ();
				} else
					goToFloorPosition (x, true);
			} else if (_currentFloor != null) {
				_finishFloorID = id;
				_finishX = x;
				if (_nextMoveType == NextMoveType.DOWN_ON_STAIR)
					useStair ();
				else
					goToStair (id);
			} else if (_player.currentFloorID == -1 || _player.currentFloorID > _floorsTo) {
				_currentFloor = getFloorById (_floorsTo);
				_player.isAvailable = true;
				_player.updatePostion (new Vector3 (_currentFloor.stairsPos.x, _currentFloor.floorYPos + _currentFloor.floorHeight));
				_nextMoveType = NextMoveType.DOWN_ON_STAIR;
				_finishFloorID = id;
				_finishX = x;
				useStair ();
			} else if (_player.currentFloorID < _floorsFrom) {
				_currentFloor = getFloorById (_floorsFrom);
				_player.isAvailable = true;
				_player.updatePostion (new Vector3 (150, _currentFloor.floorYPos));
				_finishFloorID = id;
				_finishX = x;
				goToFloorPosition (x, true);
			}
		}
		// движение по лестнице
		private void useStair(){
			_setWaitAfterComplete = false;
			// Read before the switch overwrites _nextMoveType. Both directions end in stairOut via
			// onTweenComplete.
			var useUpStair = _nextMoveType == NextMoveType.UP_ON_STAIR;
			switch (_nextMoveType) {
				case NextMoveType.DOWN_ON_STAIR:
					_newY = _currentFloor.floorYPos;
					_nextMoveType = NextMoveType.STAIR_OUT_CURRENT_FLOOR;
					break;
				case NextMoveType.UP_ON_STAIR:
					TFloor nextFloor = getFloorById(_currentFloor.id + 1);
					// Without a floor above, the target y is one floor height above the current
					// floor.
					_newY = nextFloor != null ? nextFloor.floorYPos : _currentFloor.floorYPos + _currentFloor.floorHeight;
					_nextMoveType = NextMoveType.STAIR_OUT_UP_FLOOR;
					break;
			}
			_player.startTween(new Vector3(_currentFloor.stairsPos.x, _newY), onTweenComplete);
			_currentFloor.playStair(useUpStair);
		}

		private void goToStair(int id){
			_nextMoveType = id < _currentFloor.id ? NextMoveType.DOWN_ON_STAIR : NextMoveType.UP_ON_STAIR;
			// Going down uses the lower floor's stairs, so that floor becomes current before the
			// walk.
			if (id < _currentFloor.id)
				_currentFloor = getFloorById(_currentFloor.id - 1);
			var newX = _currentFloor.stairsPos.x;
			goToFloorPosition(newX);
		}

		private void goToFloorPosition(float x, bool nextWait = false){
			// Already at the target x on the target floor: finish at once and hide the pointer.
			if (x == _player.currentPosition.x && _finishFloorID == _player.currentFloorID){
				_nextMoveType = NextMoveType.WAIT;
				WindowModelHelper.safeCall(OnChanged, field_setPointerVisability, null, false);
				_player.updateAnimDirection(TPlayer.AnimationDirection.Idle, true);
				return;
			}
			_setWaitAfterComplete = nextWait;
			_newX = x;
			// Equal x keeps the current facing.
			if (_newX != _player.currentPosition.x){
				if (_newX > _player.currentPosition.x){
					_player.updateAnimDirection(TPlayer.AnimationDirection.Right, true);
				}else{
					_player.updateAnimDirection(TPlayer.AnimationDirection.Left, true);
				}
			}
			_player.startTween(new Vector3(_newX, _player.currentPosition.y), onTweenComplete);
		}
		// движение завершено
		private void onTweenComplete(){					
			_player.updateAnimDirection(TPlayer.AnimationDirection.Up, true);
			// stairOut overwrites this position after stair tweens.
			_player.currentPosition = new Vector3(_newX, _currentFloor.floorYPos);
			if (_setWaitAfterComplete) {
				_nextMoveType = NextMoveType.WAIT;
				WindowModelHelper.safeCall(OnChanged, field_setPointerVisability, null, false);
				_player.updateAnimDirection(TPlayer.AnimationDirection.Idle, true);
			}
			switch (_nextMoveType) {
				case NextMoveType.UP_ON_STAIR:
					useStair(); //movement
					break;
				case NextMoveType.DOWN_ON_STAIR:
					useStair();  //movement
					break;
				case NextMoveType.STAIR_OUT_CURRENT_FLOOR:
					stairOut();
					break;
				case NextMoveType.STAIR_OUT_UP_FLOOR:
					stairOut();
					break;
				// needOpenLevel set to false suppresses exactly one deferred level opening and is
				// reset to true here.
				case NextMoveType.WAIT:
					{
						if (_onGoToLevel != null && needOpenLevel)
						{
							_onGoToLevel();
							_onGoToLevel = null;
						}
						else
						{
							needOpenLevel = true;
							_onGoToLevel = null;
						}
						break;
					}
					
			}
		}
		/// <summary>
		/// Static, so its value is shared by every instance of this class.
		/// </summary>
		private static bool needOpenLevel = true;

		/// <summary>
		/// Picks the floor two away from the target toward the player, clamped to the range: player
		/// on 9, target 3, range 1 to 10 gives 5.
		/// </summary>
		private int getNeighboringFloorID(int id){
			int result;
			if (_player.currentFloorID > id) {
				result = id + 2;
				if (result > _floorsTo)
					result = _floorsTo;
			} else {
				result = id - 2;
				if (result < _floorsFrom)
					result = _floorsFrom;
			}
			return result;
		}

		private TLocation getLocationById(int id) {
			foreach (var location in _map.locations){
				if (location.id == id)
					return location;
			}
			return null;
		}

		/// <summary>
		/// Stair states are refreshed before any level is opened.
		/// </summary>
		public override void updateState(bool needGoToLevel){
			foreach (var zone in _zones)
				zone.checkStairState();
			
			if (needGoToLevel){
				// The cap is the smallest limit: limits 40, 25, 30 and 20 give 20.
				int maxLevel = Mathf.Min(_zones[_zones.Count - 1].maxLevel, _user.level, _user.postBlockLevel, _user.unlockBlockLevel);
				if (goToLevel <= maxLevel){
					var loc = getLocationById(goToLevel);
					if (loc != null){
						loc.fakePressOnLocation();
						_mapNavigator.centerOnLevel(loc);
					}					
				} else if (maxLevel == _user.unlockBlockLevel && _unlocksAll.activedUnlock != null && _currentFloor != null){
					onFloorClick(_currentFloor.id, _currentFloor.stairsPos.x);
				}
			}			
		}

		private TFloor getFloorById(int id){
			foreach (var floor in _zones){
				if (floor.id == id)
					return floor;
			}
			return null;
		}

		public override void gotoLevel(TLocation location, Action onMove = null){			
			if (_nextMoveType != NextMoveType.WAIT)
				return;
			var floor = getFloorByLevel(location);	
			// May place the player at the stair top and set DOWN_ON_STAIR, handled by the branch
			// below.
			teleportationPlayer(getFloorByLevel(location).id);
			var x = floor.getDoorPositionByLocationId(location.id);			
			if (_nextMoveType == NextMoveType.WAIT){				
				// Only x is compared, so the callback runs at once when the player already stands
				// at that door x.
				if (x == _player.currentPosition.x) {
					if (onMove != null && needOpenLevel)
					{
						onMove();
					}
					else
					{
						needOpenLevel = true;
					}
				}
				else {
					// Otherwise the callback waits until the walk ends.
					_onGoToLevel = onMove;
					TFloor currentFloor = getFloorByLevel(location);
					onFloorClick(currentFloor.id, x);
				}
			} else if (_nextMoveType == NextMoveType.DOWN_ON_STAIR) {
				_finishX = x;
				_finishFloorID = getFloorByLevel(location).id;
				_onGoToLevel = onMove;
				useStair();
			}			
		}

		// выход с лестницы на этаж
		private void stairOut(){
			var newX = _currentFloor.stairsPos.x;
			// остановить анимацию перехода лестницы
			_currentFloor.stopStair();			
			switch (_nextMoveType) {
				case NextMoveType.STAIR_OUT_UP_FLOOR:
					// Leaving the top of the stairs lands on the floor above; null means the
					// player left the floor range.
					_currentFloor = getFloorById(_currentFloor.id + 1);
					break;
			}
			if (_currentFloor == null){
				_nextMoveType = NextMoveType.WAIT;
				WindowModelHelper.safeCall(OnChanged, field_setPointerVisability, null, false);
				_player.currentFloorID = -1;
				// The player is handed off to the navigator with the final floor id.
				_mapNavigator.onClickGoToFloor(_finishFloorID, -1);
				return;
			}						
			// установить персонажа в новые координаты
			_player.currentPosition = new UnityEngine.Vector3(newX, _currentFloor.floorYPos);
			_player.currentFloorID = _currentFloor.id;			
			if (_finishFloorID != -1) {
				if (_finishFloorID == _currentFloor.id){
					_player.currentPosition = new Vector3(_player.currentPosition.x, _currentFloor.floorYPos);
					goToFloorPosition(_finishX, true);
					_finishFloorID = -1;
				} else {
					// Continues one floor at a time: passing the floor below keeps descending,
					// passing the current id makes goToStair climb.
					goToStair(_finishFloorID < _currentFloor.id ? _currentFloor.id - 1 : _currentFloor.id);
				}
			}			
		}

		private void onInnerObjectsClicked(string field, object oldVal, object newVal){
			Vector3 v;
			int floorID;
			switch (field){
				// oldVal holds the escalator's floor id and newVal the click point. A player at or
				// below that floor targets the floor above: player on 2, escalator on 2 gives 3;
				// player on 4 gives 2.
				case "OnClickEscalator":
					v = (Vector3)newVal;
					floorID = (int)oldVal;					
					onFloorClick(_player.currentFloorID <= floorID ? floorID + 1 : floorID, v.x);					
					break;
				case "OnClickFloor":
					v = (Vector3)newVal;
					floorID = (int)oldVal;
					onFloorClick(floorID, v.x);
					break;
			}			
		}

		private void setPointer(int id, float x){
			// Listeners receive the floor id as the old value and the x as the new one.
			WindowModelHelper.safeCall(OnChanged, field_setPointerPosition, id, x);
		}
		// перепрыгнуть на 1 этаж через лестницу, если между положениями персонажа и цели есть еще 1 этаж,
		// установить в начало или в конец лестницы
		// floorID - пункт назначения
		private void teleportationPlayer(int floorID){
			int floorIndex = -1;
			// Jumps only with no current floor or a target more than two floors away: player on 9,
			// target 3 lands on floor 5.
			if (_currentFloor == null || Math.Abs(floorID - _currentFloor.id) > 2) {
				floorIndex = getNeighboringFloorID(floorID);
				_currentFloor = getFloorById(floorIndex);
				_player.isAvailable = false;
				UnityEngine.Vector3 position;
				// Target above the landing floor: mid-stairs at the stairs' own y.
				if (floorID > floorIndex) {
					position = _player.currentPosition;
					position.x = _currentFloor.stairsPos.x + _currentFloor.stairWidth / 2;
					position.y = _currentFloor.stairsPos.y;
					_player.updatePostion (position);
				} else if (floorID >= _floorsTo - 1 && floorID < _player.currentFloorID) {
					position = _player.currentPosition;
					position.x = _currentFloor.stairsPos.x;
					position.y = _currentFloor.floorYPos + _currentFloor.floorHeight;
					_player.updatePostion (position);
					_nextMoveType = NextMoveType.DOWN_ON_STAIR;
				} else {
					TFloor floor = getFloorById (floorIndex - 1);
					position = _player.currentPosition;
					if (floor != null) {
						position.x = _currentFloor.stairsPos.x + _currentFloor.stairWidth / 2;
						position.y = _currentFloor.floorYPos + _currentFloor.floorHeight;
					} else {
						// With no floor below the landing floor, the player goes to x 0 at the
						// player floor offset.
						position.x = 0;
						position.y = TPlayer.PLAYER_FLOOR_OFFSET;
					}
					_player.updatePostion (position);
				}
				_player.currentFloorID = _currentFloor.id;
				_player.isAvailable = true;
			}
		}
	}
}
