/*
 * Links an UnlockLocation model to the UnlockLocationData component inside its nested prefab. Once
 * the prefab instance exists, the component gets the stat URL and the unlocks service, and its
 * stairs click opens the unlock window. connect then subscribes to the model's change events and
 * forwards each to the matching view update. connect must follow instanceUpdated, since it uses
 * the component found there.
 */
using App;
using Engine;
using Kitchen;
using mapLib;
using UnityEngine;
using Zenject;
using utils;

public class UnlockLocationView : NestedPrefab
{
    private UnlockLocationData _unlockImp;

    [Inject]
    private readonly mapLib.IUnlocksAll _unlockAll;

    [Inject]
    private readonly ILog _log;

    [Inject]
    private readonly FlashVars _flashVars;

    [Inject]
    private readonly IUIManager _uiManager;

    private UnlockLocation _location;

	public UnlockLocationView()
    {
		
    }

	protected override void instanceUpdated()
	{
		_unlockImp = instance.GetComponentInChildren<UnlockLocationData>();

        if(_flashVars != null)
        {
            _unlockImp.startUrl = _flashVars.getVar(FlashVars.STAT_URL, null).ToString();
        }

        _unlockImp.unlockAll = _unlockAll;

        _unlockImp.OnStairsClicked += () => { showUnlockEpisodeWindow(); };
	}

    void showUnlockEpisodeWindow()
    {
        // When the window closes with a non-null result, it is opened again. Its data is the
        // location's id and that location's XML "level" attribute.
        _uiManager.showWindow(typeof(UnlockEpisodeWindow), -1, delegate (Window sender, object result) {
                if (result != null)
                {
                    showUnlockEpisodeWindow();
                }
            }).setData(new object[] { _location.id, XmlDataAdapter.attrAsInt(_location.xml, "level", false) });
    }

    public void connect(UnlockLocation location)
    {
        this._location = location;
        _location.OnChanged += onChangeHandler;
        _unlockImp.refreshAvatarOnMap(_location.id);
    }

    void onChangeHandler(string type, object arg2, object arg3)
    {
        // arg3 carries the new value: an unlock index, a visibility flag or an unlock level.
        switch (type)
        {
            case "refreshAvatarOnMap":
                _unlockImp.refreshAvatarOnMap((int)arg3);
                break;
            case "unlockUpdate":
                _unlockImp.viewUpdate((bool)arg3);
                break;
            case "refreshClickable":
                _unlockImp.clickUpdate((int)arg3);
                break;
        }
    }

    void OnDestroy()
    {
        if (_location != null)
        {
            // Unsubscribing stops the model from calling into a destroyed view.
            _location.OnChanged -= onChangeHandler;
        }

    }
}
