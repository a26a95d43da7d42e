/*
 * Presents a guard who blocks a map post. Its dependencies arrive through Zenject method
 * injection, and instanceUpdated finds the SecurityGuardView, resets its animators, lets the
 * customizer prepare it and activates the object. SetPostData binds the Post once, and every post
 * update refreshes the view. A click on the view or its unlock button opens TStopBlockpostWindow
 * for the post. When the open animation completes, the guard hides itself and the navigator
 * updates its locations; when the close animation completes, the guard returns to idle.
 */
using Engine;
using Kitchen;
using mapLib;
using Models;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class SecurityGuard : NestedPrefab
{
    /// <summary>
    /// Animator state names used by the guard's animator helper.
    /// </summary>
    public  const string IDLE = "idle";
    public  const string CLOSED = "closed";
    public  const string OPENED = "open";

    [SerializeField]
    private int _postId;

    private SecurityGuardView _view;

    private IMUser _user;

    private Engine.Localization.ILocalization _local;

    private ILog _log;

    private IUIManager _uiManager;

    private TMapNavigator _mapNavigator;

    private ISecurityGuardCustomizer _customizer;

    private Post _postData;

    public int PostId
    {
        get {
            return this._postId;
        }
    }

    public SecurityGuardView guardView
    {
        get {
            return this._view;
        }
    }

    [Inject]
    public void Construct(IMUser user, Engine.Localization.ILocalization localization, ILog log, IUIManager uiManager, TMapNavigator mapNavigator, ISecurityGuardCustomizer customizer)
    {
        this._user = user;
        this._local = localization;
        this._log = log;
        this._uiManager = uiManager;
        this._mapNavigator = mapNavigator;
        this._customizer = customizer;
    }

    protected override void instanceUpdated()
    {
        this._view = base.GetComponentInChildren<SecurityGuardView>();
        this._view.animator.ResetAnimators();
        if (this._customizer != null)
        {
            this._customizer.init(this._view);   
        }
        // Forcing the object active runs OnEnable, which attaches the view listeners once
        // instanceUpdated has set _view.
        if (!(gameObject.activeSelf))
        {
            gameObject.SetActive(true);
        }
    }
    
    void OnEnable()
    {
        // _view is used without a null check, so instanceUpdated must have run before the object
        // is enabled.
        this._view.unlockButton.onClick.AddListener (OnClickHandler);
        this._view.OnOpenAnimationComplete += OnOpenAnimationCompleteHandler;
        this._view.OnCloseAnimationComplete += OnCloseAnimationCompleteHandler;
        this._view.OnClick += OnClickHandler; 
        if (this._postData != null)
        {
            // Removing before adding keeps a single post subscription across repeated enables.
            this._postData.OnUpdated -= OnPostUpdateHandler;
            this._postData.OnUpdated += OnPostUpdateHandler;
        }
    }

    void OnDisable()
    {
        this._view.OnClick -= OnClickHandler;
        this._view.OnCloseAnimationComplete -= OnCloseAnimationCompleteHandler;
        this._view.OnOpenAnimationComplete -= OnOpenAnimationCompleteHandler;
        this._view.unlockButton.onClick.RemoveListener (OnClickHandler);
        if (this._postData != null)
        {
            this._postData.OnUpdated -= OnPostUpdateHandler;
        }
    }

    private void OnOpenAnimationCompleteHandler()
    {
        // Deactivating runs OnDisable first, so the view listeners are gone before the navigator
        // rebuilds the map locations.
        gameObject.SetActive(false);
        this._mapNavigator.updateMapsLocations(true, false);
    }

    private void OnCloseAnimationCompleteHandler()
    {
        this._view.animator.PlayCurrentAnimator(IDLE, false);
    }

    private void OnClickHandler()
    {
        Window windowHandle = this._uiManager.showWindow(typeof(TStopBlockpostWindow), WindowLayer.UNDEFINED, null);
        (windowHandle.model as IStopBlockpostModel).PostData = this._postData;
    }

    public void SetPostData(Post postData)
    {
        // Only the first non-null post is accepted; any later call, including one with null, is
        // ignored.
        if (this._postData == null && postData != null)
        {
            this._postData = postData;
            if (this._view != null)
            {
                this._view.SetPostData(postData);    
            }
            this._postData.OnUpdated += this.OnPostUpdateHandler;
            // The immediate call syncs the view with the post's current data without waiting for
            // the first update.
            this.OnPostUpdateHandler();
        }
    }

    private void OnPostUpdateHandler()
    {
        // Does nothing until _view is set.
        if (this._view != null)
        {
            this._view.update();
        }
    }

    public void play(bool up)
    {
        // Before the view is found this does nothing; otherwise it logs and plays the idle state
        // through the animator helper.
        if (this._view != null)
        {
            this._log.log("start play");
            this._view.animator.PlayCurrentAnimator(IDLE, true);    
        }
    }

    public void stop()
    {
        if (this._view != null)
        {
            this._view.animator.StopCurrentAnimator(true);
        }
    }

}
