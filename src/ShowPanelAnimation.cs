/*
 * Slides the panel in when it starts, from Screen.width units above its resting local position
 * down to that position, with a half-second quintic ease-out tween. Awake records the resting
 * position. Start runs the tween, waits the same duration, then calls stopTween to snap the panel
 * to its end. OnDestroy also calls stopTween.
 */
using System.Collections;
using DigitalRuby.Tween;
using UnityEngine;

public class ShowPanelAnimation : MonoBehaviour
{
    public bool IsAnimating { get; private set; }

    private Vector3Tween _showPanelTween;
    
    private Vector3 _startPosition;
    private Vector3 _endPosition;

    private Transform _tr;
    
    private float _animationTime = 0.5f;

    private WaitForSeconds _delay;
    
    private void Awake ()
    {
        _tr = gameObject.transform;
        _delay = new WaitForSeconds(_animationTime);
        _endPosition = _tr.localPosition;
        // The start point is offset along local Y. For example, a rest position of (0,0,0) on an
        // 800-wide screen gives (0,800,0).
        _startPosition = _endPosition + new Vector3(0, Screen.width, 0);
    }

    private IEnumerator Start()
    {
        IsAnimating = true;
        _tr.localPosition = _startPosition;

        _showPanelTween = gameObject.Tween(gameObject.name, _startPosition, _endPosition, _animationTime, TweenScaleFunctions.QuinticEaseOut,
            t =>
            {
                _tr.localPosition = t.CurrentValue;
            },
            t =>
            {
                
            });
        // Waits the cached 0.5 s, the same as the tween duration, before ending the tween.
        yield return _delay;
        this.stopTween();
    }

    public void Update()
    {
        // Once animating is over, this puts the panel back at its resting position whenever it has
        // been moved off it.
        if (!this.IsAnimating && this._tr.localPosition != this._endPosition)
        {
            this._tr.localPosition = this._endPosition;
        }
    }

    private void OnDestroy()
    {
        this.stopTween();
    }

    private void stopTween()
    {
        // Clearing the reference means a second call, such as the one from OnDestroy after Start,
        // skips the Stop.
        if (_showPanelTween != null)
        {
            _showPanelTween.Stop (TweenStopBehavior.Complete);
            _showPanelTween = null;
        }

        IsAnimating = false;
        _tr.localPosition = this._endPosition;
    }
}
