/*
 * Shows the player by listening to TPlayer change events and then moving, hiding, animating or
 * tweening the prefab instance. Two child animators, idle and left-walk, are switched so the play
 * methods leave just one of them active, and walking right mirrors the left-walk child. Start must
 * find both animators before any change event reaches them.
 */
using UnityEngine;
using DigitalRuby.Tween;
using utils;
using Zenject;
using Engine;

public class TPlayerView : NestedPrefab, IPlayerView {

    [Inject]TPlayer _player;
    [Inject]ILog _log;

    private const string ANIM_IDLE = "girl_idle";
    private const string ANIM_GO_LEFT = "girl_go_left";
    private const string ANIM_GO_RIGHT = "girl_go_right";

    private Animator girlWalkLeftAnimator;
    private Animator girlIdleAnimator;

    void Start() {
        girlWalkLeftAnimator = UnityAdapter.FindChildRecursive(transform, "girl_walk_left").GetComponent<Animator>();
        girlIdleAnimator = UnityAdapter.FindChildRecursive(transform, ANIM_IDLE).GetComponent<Animator>();

        girlIdleAnimator.enabled = false;
        girlIdleAnimator.gameObject.SetActive(false);
        girlWalkLeftAnimator.enabled = false;
        girlWalkLeftAnimator.gameObject.SetActive(false);


        PlayIdleAnimation();
    }

    /// <summary>
    /// frame picks the idle pose through the Animator's integer parameter of that name.
    /// </summary>
    private void PlayIdleAnimation(int frame = 1) {
        girlWalkLeftAnimator.gameObject.SetActive(false);
        girlWalkLeftAnimator.enabled = false;

        girlIdleAnimator.gameObject.SetActive(true);
        girlIdleAnimator.enabled = true;

        girlIdleAnimator.SetInteger("frame", frame);
    }

    private void PlayWalkAnimation(bool left, float speed = 1.5f) {
        // A scale of -1 on x flips the left-walk clip so it also serves for walking right.
        girlWalkLeftAnimator.transform.localScale = left ? Vector3.one : new Vector3(-1, 1, 1);

        girlIdleAnimator.enabled = false;
        girlIdleAnimator.gameObject.SetActive(false);

        girlWalkLeftAnimator.gameObject.SetActive(true);
        girlWalkLeftAnimator.enabled = true;
        girlWalkLeftAnimator.SetFloat("speed", speed);
    }

    private void setAnim(TPlayer.AnimationDirection direction, bool isPlaying = true) 
    {
        switch (direction) 
        {
            case TPlayer.AnimationDirection.Left:
                this.PlayWalkAnimation(true);
	            break;
            case TPlayer.AnimationDirection.Right:
                this.PlayWalkAnimation(false);
                break;
            // Vertical moves show idle frame 0, while Idle shows frame 1.
            case TPlayer.AnimationDirection.Up:
            case TPlayer.AnimationDirection.Down:
                this.PlayIdleAnimation(frame: 0);
	            break;
            case TPlayer.AnimationDirection.Idle:
                this.PlayIdleAnimation(frame: 1);
                break;
        }
    }


    public void stop() {
        girlIdleAnimator.enabled = false;
    }


    /// <summary>
    /// Subscribes to change events; OnDestroy removes the handler so a destroyed view is no longer
    /// called.
    /// </summary>
    public void connect(TPlayer player) {
        _player = player;
        _player.OnChanged += OnChanged;
    }

    public void OnDestroy() {
        if (_player != null) {
            _player.OnChanged -= OnChanged;
        }
    }

    /// <summary>
    /// Events pack their data into the old and new slots. OnChangeAnimState puts the direction in
    /// oldVal, and OnTweenStart puts the target position in oldVal and the completion callback in
    /// newVal.
    /// </summary>
    private void OnChanged(string field, object oldVal, object newVal) {
        switch (field) {
            case "OnChangePosition":
                instance.transform.localPosition = (Vector3)newVal;
                break;
            case "OnChangeVisibility":
                instance.SetActive((bool)newVal);
                break;
            case "OnChangeAnimState":
                setAnim((TPlayer.AnimationDirection) oldVal, (bool)newVal);
                break;
            case "OnTweenStart":
                useTween((Vector3)oldVal, (System.Action)newVal);
                break;
            default:
                break;
        }
    }

    private void useTween(Vector3 newPos, System.Action onCompleteCallbnack) {
        Vector3 oldPos = instance.transform.localPosition;
        float TIME = 0.8f;

        // While walking, the idle animator is off, so the duration scales with horizontal
        // distance: 300 units take 0.8 s and 150 take 0.4 s. With idle on, every tween takes 0.8
        // s.
        if (girlIdleAnimator.enabled == false) {
            float distance = Mathf.Abs(oldPos.x - newPos.x);
            TIME = distance * TIME / 300;
        }

        // Both callbacks check instance first, so once it is destroyed it neither moves nor fires
        // the completion callback.
        instance.Tween("TPlayerView", 
                       oldPos, newPos, 
                       TIME, 
                       TweenScaleFunctions.Linear,
                       (t) => { 
                           if (instance != null) {
                               instance.transform.localPosition = t.CurrentValue;
                           }
                       }, (t) => { 
                           if (instance != null) {
                               onCompleteCallbnack();
                           }
                       });                           
    }    
}
