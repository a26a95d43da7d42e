/*
 * Drives a chef character on the map from its MCharacter model. SetModel picks a behaviour from
 * the model state: it either marks the chef as available and loops a localized tooltip bubble,
 * loops a placeholder bubble, or hides the object. Each bubble loop is chained through Invoke by
 * method name and stopped by a flag plus CancelInvoke, so the string names must match the method
 * names exactly. Clicks arrive from ChefInMapView, and for a gained chef they hand control to
 * TMapNavigator. When the view's gift animation completes, the bonus window opens and the chef is
 * freed. Most paths touch _view, so instanceUpdated must have run before SetModel.
 */
using System;
using mapLib;
using Engine;
using Kitchen;
using Models;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

public class ChefInMap : NestedPrefab
{
    /// <summary>
    /// Delay in seconds before each tooltip bubble starts, and before free runs after the bonus
    /// window opens.
    /// </summary>
    private const float START_INTERVAL_CLOUD = 1f;

    /// <summary>
    /// Pause in seconds between rounds of the default bubble loop, on top of the bubble's own
    /// animation time.
    /// </summary>
    private const float INTERVAL_CLOUD = 8.4f;

    [SerializeField]
    private int _id;

    [Inject]
    private IUIManager _uiManager;

    [Inject]
    private IMUser user;

    [Inject]
    private ILog _log;

    [Inject]
    private TMapNavigator mapNavigator;

    [Inject]
    private Engine.Localization.ILocalization _localization;

    /// <summary>
    /// True only when the user's level is strictly above the model's rewardLevel; it decides
    /// whether a click starts the gift flow or only shows the hint.
    /// </summary>
    private bool isGained = false;

    /// <summary>
    /// Once set, startWaitBubbleInterval schedules nothing more; nothing in this class clears it
    /// again.
    /// </summary>
    private bool stopWaitInterval = false;

    /// <summary>
    /// Blocks startDefaultBubbleInterval from scheduling; it is cleared again only after the hint
    /// bubble of a non-gained click finishes.
    /// </summary>
    private bool stopDefaultInterval = false;

    private ChefInMapView _view;

    [SerializeField]
    private int _layerOrderNumber = 5;

    private SortingGroup _sortingGroup;

    private MCharacter _model;

    public int ID
    {
        get
        {
            return this._id;
        }
    }

    public MCharacter Model
    {
        get
        {
            return this._model;
        }
    }

    public void SetModel(MCharacter model)
    {
        this._model = model;
        this.ChangeState();
    }

    private void ChangeState()
    {
        // A null model is treated as TAKEN, so a missing model hides the chef. Example: user level
        // 10 with rewardLevel 9 is gained, but level 9 with rewardLevel 9 is not.
        switch ((this._model != null) ? this._model.state : MCState.TAKEN)
        {
            case MCState.NEW:
                this.isGained = this.user.level > this._model.rewardLevel;
                if (this.isGained)
                {
                    // Registers this chef with the navigator as the one whose gift can be
                    // collected.
                    this.mapNavigator.availableCharacter = this;
                    this._view.Idle();
                    this.startWaitBubbleInterval();
                }
                else
                {
                    this.startDefaultBubbleInterval();
                }
                break;
            case MCState.TAKEN:
                this.free();
                break;
            case MCState.SOON:
                this.startDefaultBubbleInterval();
                break;
        }
    }

    /// <summary>
    /// Events are bound only while enabled, so a chef hidden by free gets no view events; nothing
    /// is subscribed until instanceUpdated has set _view.
    /// </summary>
    private void OnEnable()
    {
        if (null != this._view)
        {
            this._view.OnClick += this.OnClickHandler;
            this._view.OnGiftAnimationComplete += this.OnGiftActionComplete;
        }
    }

    private void OnDisable()
    {
        if (null != this._view)
        {
            this._view.OnClick -= this.OnClickHandler;
            this._view.OnGiftAnimationComplete -= this.OnGiftActionComplete;
        }
    }

    private void OnGiftActionComplete()
    {
        // Removing itself first means the window opens only once per subscription, even if the
        // view raises the event again.
        this._view.OnGiftAnimationComplete -= this.OnGiftActionComplete;
        Window windowHandle = this._uiManager.showWindow(typeof(TChiefBonusWindow), WindowLayer.UNDEFINED, null);
        (windowHandle.model as IGiftFromFriendsModel).setData(this._model);
        // Clears the navigator slot only if it still points at this chef, so a registration made
        // by another chef is left intact.
        if (this.mapNavigator.availableCharacter == this)
        {
            this.mapNavigator.availableCharacter = null;
        }
        // Deactivation runs one second later by name, giving the window time to appear first.
        base.Invoke("free", START_INTERVAL_CLOUD);
    }

    private void startDefaultBubbleInterval()
    {
        if (this.stopDefaultInterval)
        {
            return;
        }
        // The lowercase method is only a guard. The capitalised method it schedules shows the
        // bubble and, once the bubble is hidden, calls this guard again, so the loop repeats every
        // 8.4 seconds plus the animation time.
        base.Invoke("StartDefaultBubbleInterval", INTERVAL_CLOUD);
    }

    private void StopDefaultInterval()
    {
        this.stopDefaultInterval = true;
        CancelInvoke("StartDefaultBubbleInterval");
    }

    private void StartDefaultBubbleInterval()
    {
        // Clears the text so that only the three-question animation shows inside the bubble.
        this._view.bubbleText.text = string.Empty;
        this._view.ShowBubble(delegate
        {
            this._view.Show3QuestionsBubble(delegate
            {
                this._view.HideBubble(new Action(this.startDefaultBubbleInterval));
            });
        }, 0f);
    }

    private void startWaitBubbleInterval()
    {
        if (this.stopWaitInterval)
        {
            return;
        }
        base.Invoke("StartWaitIntervalCloud", START_INTERVAL_CLOUD);
    }

    private void StopWaitInterval()
    {
        this.stopWaitInterval = true;
        CancelInvoke("StartWaitIntervalCloud");
    }

    private void StartWaitIntervalCloud()
    {
        // The wait bubble shows the localized tooltip and hides again through the guard method,
        // which reschedules it one second later.
        this._view.bubbleText.text = this._localization["CHARACTER_TOOLTIP_MAP"];
        this._view.ShowBubble(delegate
        {
            this._view.HideBubble(new Action(this.startWaitBubbleInterval));
        }, 2f);
    }

    /// <summary>
    /// Stops repeated clicks from stacking hint bubbles while a hint is still showing for a chef
    /// that is not gained.
    /// </summary>
    private bool _isClicked = false;
    private void OnClickHandler()
    {
        if (this.isGained)
        {
            this.mapNavigator.availableCharacter = this;
            // Both loops are stopped before the bubble hides, so no pending Invoke can reopen a
            // bubble while the gift flow starts.
            StopWaitInterval();
            StopDefaultInterval();
            this._view.HideBubble(delegate
            {
                this.mapNavigator.activateCharacterGift();
            });
        }
        else
        {
            if (this._isClicked) return;
            this._isClicked = true;
            StopDefaultInterval();
            this._view.HideBubble(delegate
            {
                // The model's hint replaces whatever bubble was showing, and it appears only after
                // the current bubble has finished hiding.
                this._view.bubbleText.text = this._model.hint;
                this._view.ShowBubble(delegate
                {
                    // When the hint closes, the click guard and the default-loop flag are reset,
                    // and the default loop restarts from HideBubble's callback.
                    this._isClicked = false;
                    this.stopDefaultInterval = false;
                    this._view.HideBubble(new Action(this.startDefaultBubbleInterval));
                }, 2f);
            });
        }
    }

    public void free()
    {
        // Stops the animation and both bubble loops. Deactivating the object triggers OnDisable,
        // which detaches the view events, and then the model is dropped.
        this._view.StopAnimator();
        this.StopWaitInterval();
        this.StopDefaultInterval();
        base.gameObject.SetActive(false);
        this._model = null;
    }

    protected override void instanceUpdated()
    {
        // Runs whenever the nested instance changes: it fetches the new view, resets the bubble to
        // empty and hidden, and sets the idle animation.
        this._view = base.gameObject.GetComponentInChildren<ChefInMapView>();
        this._view.bubbleText.text = string.Empty;
        this._view.HideBubble(null);
        this._view.Idle();
        this._sortingGroup = base.gameObject.GetComponentInChildren<SortingGroup>();
        // A sorting order of -1 is left as it is; any other value is replaced by
        // _layerOrderNumber, which defaults to 5.
        if (this._sortingGroup != null && this._sortingGroup.sortingOrder != -1)
        {
            this._sortingGroup.sortingOrder = this._layerOrderNumber;
        }
    }

    public void activateGiftAnimation()
    {
        // The view's Action animation starts only after the bubble has finished hiding.
        this._view.HideBubble(delegate
        {
            this._view.Action();
        });
    }
}
