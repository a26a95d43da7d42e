/*
 * Models one floor: its level range from the game XML, layout values written by the floor view,
 * and observable state. Every state change goes out through OnChanged, via
 * WindowModelHelper.safeCall, as a field name with old and new values, and views subscribe to
 * react. Injection runs init after construction. init reads minLevel, maxLevel and bonusLevel from
 * the "floors" entry whose id matches, then checkStairState derives isActive, isStairsVisible and
 * movement permission from the user's levels. Floor and escalator clicks are forwarded only while
 * movement is allowed.
 */
using Engine;
using Engine.Bindings;
using Zenject;
using System;
using System.Linq;
using Xmls;
using Models;
using UnityEngine;
using utils;
using System.Collections.Generic;
namespace mapLib
{
    public class TFloor : IObservable
    {
        public static string NAME = "TFloor";

        private readonly ZonesController _controller;

        #region Bindings
        [Inject] private GameXmlWrapper _gameXml;
        [Inject] private ILog _log;
        [Inject] private IMUser _user;
        #endregion

        public int id;
        public int minLevel;
        public int maxLevel;
        public int bonusLevel;
        public Vector2 stairsPos;
        public float floorHeight;
        public float floorWidth;
        public float stairWidth;
        public float floorYPos;
        public float doorActiveX;
        /// <summary>
        /// Maps a location id to its door's x on this floor, filled by the floor view.
        /// </summary>
        public Dictionary<int, float> doors;

        private TMap _map;

        #region events

        public const string field_OnPlayEscalator = "OnPlayEscalator";
        public const string field_OnStopEscalator = "OnStopEscalator";
        public const string field_OnClickEscalator = "OnClickEscalator";
        public const string field_OnClickFloor = "OnClickFloor";
        public const string field_OnChagePointerPosition = "OnChagePointerPosition";

        private Vector2 _pointerPosition;

        public const string field_isActive = "isActive";
        private bool _isActive;
        public const string field_isStairsVisible = "isStairsVisible";
        private bool _isStairsVisible;
        #endregion

        /// <summary>
        /// Stays true until checkStairState runs, and gates both click events.
        /// </summary>
        private bool _canMoveInFloor = true;

        public TFloor(ZonesController controller, TMap map, int id)
        {
            _controller = controller;
            this.id = id;
            
            doors = new Dictionary<int, float>();
            
            _map = map;
        }

        #region IObservable
        public Action<string, object, object> OnChanged
        {
            get;
            set;
        }
        #endregion

        #region Initialization

        [Inject]
        public void init()
        {
            // Selects the floors entry whose id attribute equals this floor's id.
            var child = _gameXml["floors"].findChild(x => x.attrAsInt("id") == id);

            minLevel = child.attrAsInt("minLevel");
            maxLevel = child.attrAsInt("maxLevel");
            bonusLevel = child.attrAsInt("bonusLevel");

            checkStairState();
        }
        #endregion

        #region procession

        /// <summary>
        /// Запуск эскалатора
        /// </summary>
        /// <param name="up">Если истина - эскалаор вверх, если ложь - то эскалатор вниз</param>
        public void playStair(bool up)
        {
            WindowModelHelper.safeCall(OnChanged, field_OnPlayEscalator, null, up);
        }

        /// <summary>
        /// Остановка эскалатора
        /// </summary>
        public void stopStair()
        {
            WindowModelHelper.safeCall(OnChanged, field_OnStopEscalator, null, null);
        }

        /// <summary>
        /// Проверяет положение игрока относительно этажа, он сейчас с уровнем или надо двигаться вдоль оси y (перемещать этаж вверх или вниз)
        /// </summary>
        /// <param name="location">Информация о локации</param>
        /// <returns>Возвращает true, если игрок на уровне этажа, или false - если не на этаже</returns>
        public bool isFloorLevel(TLocation location)
        {
            if (location.isBonusLevel)
            {
                // A bonus location matches only bonusLevel. Other locations match an inclusive
                // range, so with a minimum of 10 and a maximum of 20, ids 10 and 20 match and 21
                // does not.
                return location.id == bonusLevel;
            }
            return location.id >= minLevel && location.id <= maxLevel;
        }

        /// <summary>
        /// Обновляет состояние возможности расхождения эскалаторов (досигнут этаж по левелу или нет) 
        /// </summary>
        public void checkStairState()
        {
            // Each setter raises its event even when the value is unchanged.
            isActive = minLevel <= _user.level;
            // In this one combination the stairs stay hidden. Otherwise they appear once the
            // user's level passes maxLevel.
            if (maxLevel == 898 && _user.level == 899)
            {
                isStairsVisible = false;
            }
            else
            {
                isStairsVisible = maxLevel < _user.level;
            }

            // Takes the lowest of the user's level, postBlockLevel and unlockBlockLevel; for
            // example, 30, 25 and 40 give 25.
            int lowestLevel = Mathf.Min(app.Game.instance.user.level, app.Game.instance.user.postBlockLevel, app.Game.instance.user.unlockBlockLevel);
            // Movement is allowed only when the whole floor lies below that level: a minimum of 10
            // and a maximum of 20 pass against 25, and a maximum of 25 fails.
            _canMoveInFloor = maxLevel < lowestLevel && this.minLevel <= lowestLevel;
        }

        /// <summary>
        /// Срабатывание события - клик по эскалатору
        /// </summary>
        /// <param name="id">Порядковый номер этажа</param>
        /// <param name="position">Положение этажа в мировых координатах</param>
        public void OnClickEscalator(int id, Vector3 position)
        {
            if (!_canMoveInFloor)
                return;
            // The id goes in the old-value slot and the position in the new-value slot.
            WindowModelHelper.safeCall(OnChanged, field_OnClickEscalator, id, position);
        }

        /// <summary>
        /// Срабатывание события - клик по этажу (не учитывает щабабт ли эскалатор отдельный делегат)
        /// </summary>
        public void OnClickFloor (int id, Vector3 position)
        {
            if (!_canMoveInFloor)
                return;
            WindowModelHelper.safeCall(OnChanged, field_OnClickFloor, id, position);
        }

        #endregion

        #region attributes

        /// <summary>
        /// Записывает позицию указателя в пространстве этажа
        /// </summary>
        public Vector2 OnChagePointerPosition
        {
            get { return _pointerPosition; }
            set
            {
                var oldValue = _pointerPosition;
                _pointerPosition = value;

                // Raises the event on every assignment, including an unchanged value.
                WindowModelHelper.safeCall(OnChanged, field_OnChagePointerPosition, oldValue, _pointerPosition);
            }
        }

        public bool isActive
        {
            get { return _isActive; }
            set
            {
                var oldValue = _isActive;
                _isActive = value;
                WindowModelHelper.safeCall(OnChanged, field_isActive, oldValue, _isActive);
            }
        }

        public bool isStairsVisible
        {
            get { return _isStairsVisible; }
            set
            {
                var oldValue = _isStairsVisible;
                _isStairsVisible = value;
                WindowModelHelper.safeCall(OnChanged, field_isStairsVisible, oldValue, _isStairsVisible);
            }
        }

        public Vector3 getOpenedDoorPosition()
        {
            return new Vector3(doorActiveX, floorYPos);
        }

        public float getDoorPositionByLocationId(int locationId)
        {
            // Scans the doors linearly and returns 0 when the id is absent, which looks the same
            // as a door at x 0.
            foreach (var key in doors)
            {
                if (key.Key == locationId)
                    return key.Value;
            }
            return 0.0f;
        }

        #endregion
    }
}
