/*
 * Observable model for the player on the map. Setters and update methods publish through OnChanged
 * with a field name and two values, and views such as TAutobusView read those values in a fixed
 * layout per field. Setting currentPosition directly raises nothing, while updatePostion both
 * stores and publishes the position.
 */
using System;
using Engine;
using UnityEngine;

public class TPlayer : IObservable
{
    public enum AnimationDirection
    {
        Idle,
        Left,
        Right,
        Up,
        Down
    }

    public const string field_OnChangePosition = "OnChangePosition";

    public const string field_OnChangeVisibility = "OnChangeVisibility";

    public const string field_OnChangeAnimState = "OnChangeAnimState";

    public const string field_OnTweenStart = "OnTweenStart";

    private float _touchZoneWith;

    private bool _isAvailable;

    private Vector3 _currentPosition;

    public static float PLAYER_FLOOR_OFFSET = 35f;

    /// <summary>
    /// Both ids start at -1, meaning no floor or location has been assigned yet.
    /// </summary>
    public int currentFloorID = -1;

    public int currentLocationID = -1;

    public Action<string, object, object> OnChanged
    {
        get;
        set;
    }

    public float touchZoneWith
    {
        get
        {
            return this._touchZoneWith;
        }
        set
        {
            this._touchZoneWith = value;
        }
    }

    public bool isAvailable
    {
        get
        {
            return this._isAvailable;
        }
        set
        {
            bool isAvailable = this._isAvailable;
            this._isAvailable = value;
            // Raises a visibility change on every set, even when the value is the same as before.
            WindowModelHelper.safeCall(this.OnChanged, "OnChangeVisibility", isAvailable, this._isAvailable);
        }
    }

    public Vector3 currentPosition
    {
        get
        {
            return this._currentPosition;
        }
        set
        {
            this._currentPosition = value;
        }
    }

    public void updatePostion(Vector3 position)
    {
        this._currentPosition = position;
        // The old value is always Vector3.zero, so listeners must rely on the new value only.
        WindowModelHelper.safeCall(this.OnChanged, "OnChangePosition", Vector3.zero, position);
    }

    public void updateAnimDirection(AnimationDirection direction, bool isPlaying = true)
    {
        // Packs the direction into the old-value slot and the playing flag into the new-value
        // slot; nothing is stored on the model.
        WindowModelHelper.safeCall(this.OnChanged, "OnChangeAnimState", direction, isPlaying);
    }

    public void startTween(Vector3 position, Action onComplete)
    {
        // Sends the target position in the old-value slot and the completion callback in the
        // new-value slot; the model stores neither.
        WindowModelHelper.safeCall(this.OnChanged, "OnTweenStart", position, onComplete);
    }
}
