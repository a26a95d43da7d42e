/*
 * Shows a chest's condition and a timed tooltip. setModel stores the Chest, listens for its
 * condition changes and for clicks, and applies the current condition at once in forced mode so
 * the animator jumps straight to the matching state. The view also serves bindings: getSource
 * exposes the model and the view, and isTooltipVisible raises OnChanged when it flips.
 */
using System;
using System.Collections;
using Engine;
using Kitchen;
using mapLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

class ChestView : MonoBehaviour, Engine.Bindings.ISourceProvider, IObservable
{
    private Chest _chest;

    public GameObject tooltip;

    public GameObject infopanel;

    public ClickReciever clickReciever;

    public Animator animator;

    [Inject]
    private Engine.Localization.ILocalization _localization;

    public Action<string, object, object> OnChanged { get; set; }

    public void setModel(Chest chest)
    {
        _chest = chest;
        _chest.OnChanged += ChestChanged;
        clickReciever.onClick.AddListener(onClickHandler);
        refresh(_chest.condition, true);
    }

    void onClickHandler(bool isDown, PointerEventData evtData, object obj)
    {
        StartCoroutine(showTooltip());
    }

    public void OnDestroy()
    {
        if (_chest != null)
        {
            _chest.OnChanged -= ChestChanged;
        }
    }

    /// <summary>
    /// Only the condition field is handled, and its new value is unboxed as int, so the Chest must
    /// raise it as a boxed int.
    /// </summary>
    private void ChestChanged(string field, object ov, object nv)
    {
        switch(field)
        {
            case "condition":
                int condition = (int)nv;
                refresh(condition);
                break;
        }
    }

    /// <summary>
    /// Indexed by condition: 0 is locked, 1 is unlocked idle and 2 is open. A forced refresh
    /// therefore needs the condition to lie between 0 and 2.
    /// </summary>
    private string[] _conditionAnimationNames = new string[]
        {
            "chest_lock",
            "chest_unlock_idle",
            "chest_open"
        };

    private void refresh(int condition, bool forceState = false)
    {
        // The info panel is visible only while the chest is locked.
        infopanel.SetActive(condition == 0);
        animator.SetInteger("condition", condition);
        // An unforced update only sets the animator parameter and lets the transitions play. A
        // forced update jumps straight to the state, and a completed chest starts at normalized
        // time 0.99 so it shows the end pose without replaying.
        if (forceState)
        {
            var state = _conditionAnimationNames[condition];
            if (!_chest.isCompleted)
            {
                animator.Play(state);
            }
            else
            {
                animator.Play(state, -1, 0.99f);
            }
        }
    }

    public object getSource(string name)
    {
        switch(name)
        {
            case "model": return _chest;
            case "view": return this;
            default:
                return null;
        }
    }

    public string tooltipText
    {
        get
        {
            switch(_chest.condition)
            {
                case 0:
                    // Levels are shown one-based: levelStart 0 and levelEnd 9 become "1-10" in
                    // place of %LEVELS%.
                    return _localization["CHEST_TOOLTIP_LOCK"].Replace("%STAR%", _chest.needStarCount.ToString()).Replace("%LEVELS%", (_chest.levelStart + 1) + "-" + (_chest.levelEnd + 1));
                case 1:
                    return _localization["CHEST_TOOLTIP_UNLOCK"];
                default:
                    return _localization["CHEST_TOOLTIP_OPEN"];
            }
        }
    }

    /// <summary>
    /// Each click starts its own coroutine, so an earlier click can hide a tooltip that a later
    /// click reopened before that click's two seconds are up.
    /// </summary>
    private IEnumerator showTooltip()
    {
        isTooltipVisible = true;
        yield return new WaitForSeconds(2f);
        isTooltipVisible = false;
    }

    public const string field_isTooltipVisible = "isTooltipVisible";

    private bool _isTooltipVisible = false;

    public bool isTooltipVisible
    {
        get
        {
            return _isTooltipVisible;
        }

        set
        {
            // Raises OnChanged only on a real change, passing the old and new value under
            // field_isTooltipVisible.
            if (_isTooltipVisible != value)
            {
                var old = _isTooltipVisible;
                _isTooltipVisible = value;
                WindowModelHelper.safeCall(OnChanged, field_isTooltipVisible, old, _isTooltipVisible);
            }
        }
    }
}
