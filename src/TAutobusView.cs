/*
 * Renders the TPlayer model on the map. connect adds OnChanged to the player's change delegate and
 * loads the social profile picture into a child PlayerAvatar, and OnDestroy removes the
 * subscription. Change events move or show the instance, or start a linear 0.8-second tween to a
 * world position converted into this object's local space. At the end of the tween, the model's
 * completion action runs.
 */
using System;
using DigitalRuby.Tween;
using Engine;
using UMP;
using UnityEngine;
using Zenject;

public class TAutobusView : NestedPrefab, IPlayerView
{
    [Inject]
    private ILog _log;

    private TPlayer _player;

    private PlayerAvatar _girlInMap;

    private void Start()
    {
        this.PlayIdleAnimation(1);
    }

    private void PlayIdleAnimation(int frame = 1)
    {
    }

    private void PlayWalkAnimation(bool left, float speed = 1.5f)
    {
    }

    private void setAnim(TPlayer.AnimationDirection direction, bool isPlaying = true)
    {
    }

    public void stop()
    {
    }

    public void connect(TPlayer player)
    {
        this._player = player;
        // Delegate.Combine keeps any other subscribers. The removal in OnDestroy matches because a
        // delegate for the same method on the same target compares equal.
        this._player.OnChanged = (Action<string, object, object>)Delegate.Combine(this._player.OnChanged, new Action<string, object, object>(this.OnChanged));

        if (this._girlInMap == null)
        {
            // Passing true also finds an inactive avatar, and the lookup happens only once and is
            // reused on later connects.
            this._girlInMap = base.GetComponentInChildren<PlayerAvatar>(true);
        }


        // Skipped when no social profile data is loaded.
        if (this._girlInMap != null && Social.ProfileSocial.userData != null)
        {
            this._girlInMap.Init(Social.ProfileSocial.userData.bigImageUrl);
        }
    }

    public void OnDestroy()
    {
        if (this._player != null)
        {
            this._player.OnChanged = (Action<string, object, object>)Delegate.Remove(this._player.OnChanged, new Action<string, object, object>(this.OnChanged));
        }
    }

    private void OnChanged(string field, object oldVal, object newVal)
    {
        switch (field)
        {
            case TPlayer.field_OnChangePosition:
                // newVal is a world position; it is converted through this object's transform
                // before being set as the instance's localPosition.
                base.instance.transform.localPosition = this.convertToLocal((Vector3)newVal);
                break;
            case TPlayer.field_OnChangeVisibility:
                base.instance.SetActive((bool)newVal);
                break;
            case TPlayer.field_OnChangeAnimState:
                // For this field, the direction travels in oldVal and the playing flag in newVal.
                this.setAnim((TPlayer.AnimationDirection)oldVal, (bool)newVal);
                break;
            case TPlayer.field_OnTweenStart:
                // For a tween, oldVal carries the target world position and newVal carries the
                // completion Action.
                this.useTween(this.convertToLocal((Vector3)oldVal), (Action)newVal);
                break;
        }
    }
    
    private Vector3 convertToLocal(Vector3 pos)
    {
        var tPos = transform.InverseTransformPoint(pos);

        return tPos;
    }

    private void useTween(Vector3 newPos, Action onCompleteCallbnack)
    {
        Vector3 localPosition = base.instance.transform.localPosition;
        float duration = 0.8f;

        // Both callbacks check that the instance still exists, so a destroyed object neither moves
        // nor fires the completion action.
        base.instance.Tween<Vector3>("TPlayerView", localPosition, newPos, duration, TweenScaleFunctions.Linear, delegate (ITween<Vector3> t)
        {
            if (base.instance != null)
            {
                base.instance.transform.localPosition = t.CurrentValue;
            }
        }, delegate (ITween<Vector3> t)
        {
            if (base.instance != null)
            {
                onCompleteCallbnack();
            }
        });
    }
}
