/*
 * Drives a building navigation widget: a vertical touch strip where the player drags to pick a
 * floor, plus avatar icons with pointers that mark friends' floors. When TBuildingNavigation
 * reports "setAvatarsInfo" with a user list, init fills the avatars, hooks the touch zone,
 * measures the strip and calls createLines to place and aim the pointers. While the strip is
 * pressed, Update follows the pointer's y, clamps it to the strip and calls onOver, which shows
 * labels for the shown floor and the hovered floor joined by a line. On release, onClick asks
 * TMapNavigator to go to the hovered floor. avatars and pointers are indexed together as parallel
 * arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Engine;
using Engine.Bindings;
using Models;
using Social;

namespace mapLib
{
    public class TBuildingNavigationView : MonoBehaviour, IObservable
    {
        #region Binding
        [Inject]
        private ILog _log;
        [Inject]
        private TBuildingNavigation _buildingNavigator;
        [Inject]
        private TMapNavigator _mapNavigator;
        #endregion

        #region Variables

        /// <summary>
        /// Avatar i pairs with pointers[i], and the loops index both with the same counter, so
        /// pointers needs at least as many entries as avatars.
        /// </summary>
        public TBuildingAvatarView[] avatars;
        public GameObject[] pointers;

        public GameObject touchZone;
        public GameObject currentFloorNum;
        public GameObject floorNum;
        public GameObject pointsLine;
        
        private List<BaseUser> _users;
        private ClickReciever touchFloorListener;
        private Text _currentFloorNumTF;
        private Text _floorNumTF;

        /// <summary>
        /// Set on release and consumed once by fakeOnOver.
        /// </summary>
        private bool _onClick;
        private bool _allowTrackingCoordinates;
        private int _currentFloor;
        /// <summary>
        /// The strip height per floor, in the strip's local units.
        /// </summary>
        private float _floorInterval;
        private float _defaultXPos;
        private float _touchZoneHeight;
        /// <summary>
        /// The hovered label's y at release, which onOver reuses when it is called with -1.
        /// </summary>
        private float _savedY;

        private Camera _mainCamera;
        private LineRenderer lineRenderer;
        private GameObject dashedLineGO;
        private Vector3[] positions;
        private Vector3 mousePosition;
        #endregion

        #region IObservable
        public Action<string, object, object> OnChanged
        {
            get;
            set;
        }
        #endregion

        private Vector3 currentPosition
        {
            // Each read converts the current mouse screen position to world space and caches it in
            // mousePosition.
            get
            {
                mousePosition = _mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
                return mousePosition;
            }
        }
        
        #region Unity
        private void Start()
        {
            _mainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        }

        private void OnEnable() 
        {
            _buildingNavigator.OnChanged += setAvatarsInfo;
            SocialManager.OnLogout += onLogout;

            // The line renderer is created here, before onOut and onOver move its points.
            initAvatarsAndPointers();
            drawDashedLine();

            onOut();
        }

        private void OnDisable()
        {
            _buildingNavigator.OnChanged -= setAvatarsInfo;
            SocialManager.OnLogout -= onLogout;

            foreach (var avatar in avatars)
            {
                if (avatar != null)
                {
                    avatar.OnChanged -= onAvatarClick;
                }
            }
        }
        #endregion

        #region Precessing

        private void initAvatarsAndPointers()
        {
            // Hides every avatar and pointer until a user list arrives, and subscribes to avatar
            // clicks.
            for (var i = 0; i < avatars.Length; ++i)
            {
                if (avatars[i] != null)
                {
                    avatars[i].OnChanged += onAvatarClick;
                    avatars[i].gameObject.SetActive(false);
                }   

                if (pointers[i] != null)
                {
                    pointers[i].gameObject.SetActive(false);
                }
            }
        }

        private void setAvatarsInfo(string field, object listUsers, object arg3)
        {
            switch (field)
            {
                // Only this field is handled, and its value must be a List<BaseUser>.
                case "setAvatarsInfo":
                    _users = (List<BaseUser>)listUsers;
                    init();
                    break;
            }
        }

        private void init()
        {
            var i = 0;

            foreach (var avatar in avatars)
            {
                // The first _users.Count avatars are shown and the rest are hidden with their
                // pointers; with 5 avatars and 3 users, avatars 0 to 2 are shown.
                if (i < _users.Count)
                {
                    avatar.gameObject.SetActive(true);
                    avatar.setData(_users[i]);
                    // The floor is zero-based, and -1 makes createLines hide this avatar's
                    // pointer.
                    avatar.floor = _users[i].currentFloor;
                }
                else
                {
                    avatar.gameObject.SetActive(false);
                    pointers[i].SetActive(false);
                }
                ++i;
            }
            
            touchFloorListener = touchZone.transform.GetComponent<ClickReciever>();
            touchFloorListener.objectToPass = this;
            // Runs on every user list update, so the handler is removed before it is added again.
            touchFloorListener.onClick.RemoveListener(OnDownUpZoneHandler);
            touchFloorListener.onClick.AddListener(OnDownUpZoneHandler);

            var icon = touchZone.transform.Find("icon").gameObject.transform.GetComponent<RectTransform>();

            // With an icon 500 high and 10 floors, each floor gets 50 units of the strip.
            _floorInterval = RectTransformUtils.GetHeight(icon) / _buildingNavigator.floorsCount;
            _defaultXPos = floorNum.transform.localPosition.x;
            _touchZoneHeight = RectTransformUtils.GetHeight(icon);

            _currentFloorNumTF = currentFloorNum.transform.GetComponentInChildren<Text>();
            _floorNumTF = floorNum.transform.GetComponentInChildren<Text>();
            _currentFloorNumTF.text = _buildingNavigator.currentFloorNumber.ToString();

            // Resets the labels, then positions the friend pointers with the new measurements.
            onOut();
            createLines();
        }

        /// <summary>
        /// A press starts y tracking in Update. A release stops it, saves the hovered y, hides the
        /// labels and navigates.
        /// </summary>
        private void OnDownUpZoneHandler(bool isDown, PointerEventData eventData, object passedObject)
        {
            if (isDown)
            {
                _allowTrackingCoordinates = true;
            }
            else
            {
                _allowTrackingCoordinates = false;

                _savedY = floorNum.transform.localPosition.y;

                onOut();
                onClick();
            }
        }

        private void Update()
        {
            if (_allowTrackingCoordinates) 
            {
                // x stays at the label's default column, and y follows the pointer in the parent's
                // local space.
                floorNum.transform.localPosition = new Vector3(_defaultXPos, floorNum.transform.parent.InverseTransformPoint(currentPosition).y);

                // Clamps the label to the strip, from 0 to _touchZoneHeight.
                if (floorNum.transform.localPosition.y < 0) {
                    floorNum.transform.localPosition = new Vector3(_defaultXPos, 0);
                } else if (floorNum.transform.localPosition.y > _touchZoneHeight) {
                    floorNum.transform.localPosition = new Vector3(_defaultXPos, _touchZoneHeight);
                }

                onOver(floorNum.transform.localPosition.y);
            }
        }
      
        private void showFloor(float y)
        {
            // Counts whole floors down from the top. With a height of 500 and an interval of 50, y
            // 420 gives 1.6, cut to 1, so floor 10 - 1 = 9; y 0 gives floor 0, which onClick
            // clamps.
            var floor = (int)(((_touchZoneHeight - y) / _floorInterval));

            _currentFloor = _buildingNavigator.floorsCount - floor;
            _floorNumTF.text = _currentFloor.ToString();
        }

        private void drawDashedLine()
        {
            // Both points start at the origin, so the line is invisible until onOver moves them.
            positions = new Vector3[2];
            positions[0] = new Vector3(0, 0, 0);
            positions[1] = new Vector3(0, 0, 0);

            dashedLineGO = new GameObject();
            dashedLineGO.transform.SetParent(gameObject.transform);
            // The scale of 100 is why onOver divides label y values by 100 before using them as
            // line points.
            dashedLineGO.transform.localScale = new Vector3(100, 100);
            dashedLineGO.name = "dottedLine";
            dashedLineGO.transform.localPosition = Vector3.zero;
            dashedLineGO.AddComponent<LineRenderer>();
            lineRenderer = dashedLineGO.GetComponent<LineRenderer>();
            lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
            lineRenderer.useWorldSpace = false;
            lineRenderer.sortingOrder = 1;
            lineRenderer.receiveShadows = false;
            lineRenderer.alignment = LineAlignment.TransformZ;
            lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lineRenderer.startColor = Color.black;
            lineRenderer.endColor = Color.black;
            lineRenderer.startWidth = 0.03f;
            lineRenderer.endWidth = 0.03f;
            lineRenderer.positionCount = positions.Length;
            lineRenderer.SetPositions(positions);
        }

        private void onOver(float newY)
        {
            // The shown floor id is zero-based, and labels are one-based.
            int target = _mapNavigator.getShowedFloorID() + 1;

            _currentFloorNumTF.text = target.ToString();
            // With 10 floors, target 3, an interval of 50 and a height of 500, the label sits at
            // 500 - 7 * 50 = 150.
            float currentFloor = _touchZoneHeight - (_buildingNavigator.floorsCount - target) * _floorInterval;

            currentFloorNum.transform.localPosition = new Vector3(_defaultXPos, currentFloor);

            // -1 replays the y saved at the last release.
            showFloor((newY != -1) ? newY : _savedY);

            floorNum.SetActive(true);
            currentFloorNum.SetActive(true);
            pointsLine.SetActive(false);

            // Dividing by 100 offsets the line object's scale, and the forward step keeps the line
            // in front.
            positions[0] = new Vector3(0, currentFloorNum.transform.localPosition.y / 100, 0) + Vector3.forward * 0.1f;
            positions[1] = new Vector3(0, floorNum.transform.localPosition.y / 100, 0) + Vector3.forward * 0.1f;

            if (lineRenderer != null)
            {
                lineRenderer.SetPositions(positions);
            }
        }

        private void onOut()
        {
            floorNum.SetActive(false);
            currentFloorNum.SetActive(false);
            pointsLine.SetActive(false);

            if (lineRenderer != null)
            {
                positions[0] = positions[1] = Vector3.zero;
                lineRenderer.SetPositions(positions);
            }
        }

        private void createLines()
        {
            var currentFloor = _touchZoneHeight - (_buildingNavigator.floorsCount - _mapNavigator.getShowedFloorID()) * _floorInterval;

            GameObject lineHolder;
            var i = 0;
            Vector3 pointerTargetPosition;
            int unicalFloorValue = -1;
            float lastY = 0.0f;
            float minY = float.MaxValue;
            // The first pointer's height serves as the minimum vertical gap between the pointers
            // that are placed.
            float pointerHeight = ((RectTransform)pointers[i].transform).sizeDelta.y;

            foreach (var avatar in avatars)
            {
                if (avatar.gameObject.activeSelf)
                {
                    if (avatar.floor != -1)
                    {
                        pointers[i].SetActive(true);
                        pointerTargetPosition = pointers[i].gameObject.transform.localPosition;
                        // Uses the same top-down formula as onOver, with avatar.floor zero-based.
                        pointerTargetPosition.y = _touchZoneHeight - _floorInterval * (_buildingNavigator.floorsCount - avatar.floor);

                        // Pushes an overlapping pointer up, so after a pointer at 200 with a
                        // height of 40, a target of 210 becomes 240.
                        if (lastY > 0.0f && lastY + pointerHeight > pointerTargetPosition.y) 
                            pointerTargetPosition.y = lastY + pointerHeight;

                        pointers[i].gameObject.transform.localPosition = pointerTargetPosition;
                        lastY = pointerTargetPosition.y;

                        if (pointerTargetPosition.y > minY && avatar.floor != unicalFloorValue)
                            pointerTargetPosition.y = minY;

                        unicalFloorValue = avatar.floor;
                        minY = pointerTargetPosition.y;

                        // The label shows the floor as one-based.
                        pointers[i].transform.GetComponentInChildren<Text>().text = (avatar.floor + 1).ToString();
                        lineHolder = avatar.instance.transform.Find("lineHolder").gameObject;
                        var lineTo = pointers[i].transform.Find("lineTo").gameObject.transform;
                        // The pointer and lineHolder positions are measured in ancestor spaces,
                        // and their distance becomes the connector's length.
                        var convPointerPos = pointers[i].transform.parent.parent.parent.InverseTransformPoint(pointers[i].transform.position);
                        var convLineHolderPos = lineHolder.transform.parent.parent.parent.parent.InverseTransformPoint(lineHolder.transform.position);
                        float dist = Vector3.Distance(convLineHolderPos, convPointerPos);
                        Vector3 diff = pointers[i].transform.position - lineHolder.transform.position;

                        // The direction from lineHolder to the pointer is taken in the pointer's
                        // local space. Atan2 turns it into degrees, so a direction of (1, 1)
                        // rotates lineTo by 45.
                        diff = (pointers[i].transform.InverseTransformDirection(diff));
                        float zRot = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

                        lineTo.eulerAngles = new Vector3(0.0f, 0.0f, zRot);

                        var size = ((RectTransform)lineTo).sizeDelta;
                        size.x = dist;
                        ((RectTransform)lineTo).sizeDelta = size;
                    }
                    else
                    {
                        // An avatar with floor -1 has no pointer.
                        pointers[i].SetActive(false);
                    }
                }
                ++i;
            }
        }
        public void changePlayerInfo()
        {
            _buildingNavigator.searchFriendsProgress();
        }

        /// <summary>
        /// Replays the hover display once after a release-triggered navigation.
        /// </summary>
        public void fakeOnOver()
        {
            if (_onClick)
            {
                onOver(-1);
                _onClick = false;
            }
        }

        private void onAvatarClick(string fiend, object floorId, object arg3)
        {
            // arg3 must be a bool. When it is true, the last opened floor's x and y, cast to int,
            // are passed instead of floorId.
            var isLastFloor = (bool)arg3;

            if (isLastFloor)
            {
                var lastfloor = _mapNavigator.getLastOpenedFloorId();

                _mapNavigator.onClickGoToFloor((int)lastfloor.x, (int)lastfloor.y);
            }
            else
            {
                _mapNavigator.onClickGoToFloor((int)floorId, -1);
            }
        }


        private void onClick()
        {
            _onClick = true;

            // _currentFloor is one-based, so 1 is subtracted, and a result of -1 from floor 0 is
            // clamped to 0.
            var target = _currentFloor - 1;

            _mapNavigator.onClickGoToFloor(target < 0 ? 0 : target, -1);
        }

        #endregion

        #region Disposing
        /// <summary>
        /// Hides every avatar and pointer and detaches avatar clicks; initAvatarsAndPointers
        /// subscribes the clicks again on the next OnEnable.
        /// </summary>
        private void onLogout()
        {
            var i = 0;

            foreach (var avatar in avatars)
            {
                avatar.OnChanged -= onAvatarClick;
                avatar.gameObject.SetActive(false);
                pointers[i].SetActive(false);

                ++i;
            }
        }

        private void OnDestroy() 
        {
            _buildingNavigator.OnChanged -= setAvatarsInfo;

            foreach (var avatar in avatars)
            {
                avatar.OnChanged -= onAvatarClick;
            }

            SocialManager.OnLogout -= onLogout;
        }
        #endregion
    }
}
