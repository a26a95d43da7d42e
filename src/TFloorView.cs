/*
 * Links one floor's on-screen object to its TFloor model. Awake collects the child click receiver,
 * escalator, doors, camera and the floor's size. connect must run after Awake because it reads
 * those values: it writes sizes, door positions and the stairs position into the model and
 * subscribes OnUpdate to the model's changes. Clicks on the floor or the escalator are turned into
 * coordinates in the parent's local space and passed to the model, which raises its own events.
 * Model changes in turn play, stop, show or hide the escalator, and OnDestroy removes every
 * subscription.
 */
using Engine;
using Engine.Bindings;
using mapLib;
using UnityEngine;
using UnityEngine.EventSystems;
using utils;
using Zenject;

public class TFloorView : MonoBehaviour, ISourceProvider
{
    [Inject] private ILog _log;
    private static string SCENE_OBJECT__TOUCHAREA = "touchArea";

    /// <summary>
    /// Stays -1 until connect assigns this floor's place in the building's vertical stack.
    /// </summary>
    private int _index = -1;
    public int index
    {
        get { return _index; }
    }

    private Door[] doors;
    private ClickReciever touchFloorListener;

    private TFloor _floor;
    private Escalator _escalator;

    private float _height, _width;
    private Vector2 _position;
    private RectTransform mapRect;
    private Camera _mainCamera;

    private Vector3 mousePosition;

    private void Awake()
    {
        touchFloorListener = gameObject.GetComponentInChildren<ClickReciever>();
        if (touchFloorListener != null)
        {
            touchFloorListener.objectToPass = this;

            touchFloorListener.onClick.AddListener(OnFloorClicked);
        }

        _height = gameObject.transform.GetComponent<RectTransform>().GetHeight();
        _width = gameObject.transform.GetComponent<RectTransform>().GetWidth();

        _escalator = gameObject.transform.GetComponentInChildren<Escalator>();

        if (_escalator != null)
        {
            _escalator.onClickAction += OnEscalatorClicked;
        }

        _mainCamera = GameObject.Find("Camera").GetComponent<Camera>();

        doors = gameObject.transform.GetComponentsInChildren<Door>();
    }

    public void connect(TFloor floor, int index)
    {
        _floor = floor;
        _index = index;

        _floor.floorHeight = _height;
        _floor.floorWidth = _width;
        // getActiveDoorPos fills _floor.doors, so _floor must already be assigned here.
        _floor.doorActiveX = getActiveDoorPos();

        if (_escalator != null)
        {
            // The escalator instance must have a child named touchArea, because its width becomes
            // the model's stairWidth.
            var touchArea = _escalator.instance.transform.Find(SCENE_OBJECT__TOUCHAREA).gameObject;

            _escalator.instance.SetActive(_floor.isStairsVisible);
            _floor.stairWidth = touchArea.transform.GetWidth();
        }

        // Floors stack upward by index, so with a height of 200 and index 2 the row sits at 400
        // plus the player offset.
        _position = new Vector2(0, _height * _index + TPlayer.PLAYER_FLOOR_OFFSET);
        _floor.floorYPos = _position.y;
        // getStairsPosition reads _position, so this line must come after _position is set.
        _floor.stairsPos = getStairsPosition();

        // Removing the handler before adding it keeps repeated connect calls from subscribing
        // twice.
        _floor.OnChanged -= OnUpdate;
        _floor.OnChanged += OnUpdate;
    }

    private float getActiveDoorPos()
    {
        float doorActiveX = 0;
        float targetDoorPosX = 0, existDoorX;
        // This is half the parent's width. Adding it moves x from a center origin to a left-edge
        // origin, so a door at local x -100 in a 1000-wide parent becomes 400.
        float heightOffset = gameObject.transform.parent.GetWidth() * 0.5f;

        for (int i = 0; i < doors.Length; i++)
        {
            targetDoorPosX = gameObject.transform.parent.InverseTransformPoint(doors[i].transform.position).x + heightOffset;

            // If several doors are active, the last one in child order wins; if none is active,
            // the result is 0.
            if (doors[i].isActiveNoBonus())
                doorActiveX = targetDoorPosX;

            // Only the first x recorded for a location id is kept, and later entries never
            // overwrite it.
            if (_floor.doors.TryGetValue(doors[i].locationId, out existDoorX) == false)
                _floor.doors.Add(doors[i].locationId, targetDoorPosX);
        }

        return doorActiveX;
    }

    private void OnEscalatorClicked(bool isDown, PointerEventData eventData, object passedObject)
    {
        _floor.OnClickEscalator(_floor.id, getStairsPosition());
    }

    private void OnFloorClicked(bool isDown, PointerEventData eventData, object passedObject)
    {
        // Only the release of a press moves the player.
        if (!isDown)
        {
            mousePosition = _mainCamera.ScreenToWorldPoint(eventData.pressPosition);

            // x is taken in the parent's local space, and y is pinned to this floor's row.
            _floor.OnClickFloor(_floor.id, new Vector3(gameObject.transform.parent.InverseTransformPoint(mousePosition).x, _position.y));
        }
    }

    private void OnDestroy()
    {
        if (touchFloorListener != null)
        {
            touchFloorListener.onClick.RemoveListener(OnFloorClicked);
        }

        if (_escalator != null)
        {
            _escalator.onClickAction -= OnEscalatorClicked;
        }

        if (_floor != null)
        {
            _floor.OnChanged -= OnUpdate;
        }
    }

    /// <summary>
    /// Ignores every change when the floor has no escalator. For the play and visibility fields,
    /// newVal must be a bool.
    /// </summary>
    private void OnUpdate(string field, object oldVal, object newVal)
    {
        if (_escalator == null)
            return;

        switch (field)
        {
            case TFloor.field_OnPlayEscalator:
                _escalator.play((bool)newVal);
                break;
            case TFloor.field_OnStopEscalator:
                _escalator.stop();
                break;
            case TFloor.field_isStairsVisible:
                _escalator.instance.SetActive((bool)newVal);
                break;
        }
    }

    private Vector3 getStairsPosition()
    {
        mapRect = gameObject.transform.parent.transform.GetComponent<RectTransform>();

        // Starts at the map's horizontal center and shifts by the escalator's local x, so a width
        // of 1000 and an escalator at -150 give 350.
        var stairX = mapRect.rect.width / 2;

        if (_escalator != null)
        {
            stairX += _escalator.gameObject.transform.localPosition.x;
        }

        var stairY = _position.y;

        return new Vector3(stairX, stairY);
    }

    public object getSource(string name)
    {
        if (name == TFloor.NAME)
            return _floor;
        return null;
    }
}
