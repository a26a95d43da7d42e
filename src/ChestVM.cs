/*
 * Binds a map chest prefab to its Chest model. connect passes the model to the child ChestView and
 * listens to the same click receiver, and a press on an unlocked chest opens ChestOpenWindow with
 * the chest as its data.
 */
using mapLib;
using Engine;
using Kitchen;
using Models;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class ChestVM : NestedPrefab
{
    private Chest _chest;
    [Inject]
    private IUIManager _uiManager;

    [SerializeField]
    private int _chestId;

    public int chestId
    {
        get
        {
            return _chestId;
        }
    }

    public void connect(Chest chest)
    {
        _chest = chest;

        var view = GetComponentInChildren<ChestView>();

        view.setModel(_chest);

        var reciever = view.clickReciever;

        reciever.onClick.AddListener(onClickHandler);
    }

    private void onClickHandler(bool isDown, PointerEventData evtData, object obj)
    {
        if (_chest.isUnlocked)
        {
            // Only the pointer-down event acts, so releasing the same click opens no second
            // window.
            if (isDown)
            {
                _uiManager.showWindow(typeof(ChestOpenWindow), WindowLayer.UNDEFINED, null).setData(new object[] { _chest });
            }
        }
    }
}
