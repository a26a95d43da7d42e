/*
 * Unity component for an item's nested prefab; while mouseEnabled is set, presses on a child
 * ClickReciever go to the connected TItem and play the button click sound.
 */
using itemsLib;
using sound;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using utils;
using Zenject;

public class ItemView : NestedPrefab
{
    [Inject] private readonly TSounds _tSounds;
    private TItem _item;
	public bool mouseEnabled { get; set; }
    
    protected override void instanceUpdated()
    {
        var ui = GetComponentInChildren<ClickReciever>();
        if (ui != null)
        {
            ui.onClick.AddListener((isDown, evt, obj) =>
            {
                if (isDown && mouseEnabled)
                {
                    _item.clicked();
                    _tSounds.PlaySound(SoundConstants.BTN_CLICK);
                }
            });
        }
    }

    /// <summary>
    /// Must be called before the first enabled click, since the listener uses this item.
    /// </summary>
    public void connect(TItem item)
    {
        _item = item;
    }

    public void stop() { }
}
