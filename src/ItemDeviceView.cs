/*
 * Unity component for a device's nested prefab. It forwards clicks to its bound TItem and passes
 * animation and cup commands on to the DeviceData in its children. instanceUpdated must run before
 * connect, because it finds the DeviceData and the item container that connect and the item
 * methods use. Items put in the container can be anchored to its bottom, and allignItems spreads
 * them in a row centred on zero.
 */
using System;
using Engine;
using itemsLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using utils;
using Zenject;

public class ItemDeviceView : NestedPrefab
{
    /// <summary>
    /// Injected by Zenject and handed to DeviceData in connect.
    /// </summary>
    [Inject] private ILog _log;
    private TItem _item;
    /// <summary>
    /// Clicks are ignored while this is false, which is the default.
    /// </summary>
    public bool mouseEnabled { get; set; }

    private DeviceData _data;
    private Transform _itemContainer;

    public int totalFrames
    {
        get { return _data.animationCount; }
    }

    private int _baseFrame;

    /// <summary>
    /// Invoked from OnDestroy when it is set.
    /// </summary>
    public Action OnDeviceItemDestroyAction;
    
    /// <summary>
    /// Caches the DeviceData and the child named itemContainer from the current instance; the click
    /// listener reacts only to press events and uses the item set by connect.
    /// </summary>
    protected override void instanceUpdated()
    {
        _data = GetComponentInChildren<DeviceData>();
        _itemContainer = instance.transform.FindChildRecursive("itemContainer");
        if (_data.clickReciever != null)
        {
            _data.clickReciever.onClick.AddListener((isDown, evt, obj) =>
            {
                if (isDown && mouseEnabled)
                {
                    _item.clicked();
                }
            });
        }
    }

    private void OnDestroy()
    {
        if (OnDeviceItemDestroyAction != null)
            OnDeviceItemDestroyAction();
    }

    /// <summary>
    /// Initializes DeviceData with the item's id for the animator lookup, and turns off
    /// overrideSorting on every child canvas so they sort with their parent canvas.
    /// </summary>
    public void connect(TItem itemDevice)
    {
        _item = itemDevice;
        _data.init(_item, _log);
        var canvases = GetComponentsInChildren<Canvas>();
        for (var i = 0; i < canvases.Length; i++) {
            canvases[i].overrideSorting = false;
        }
    }

    public void ClearItems()
    {
        _itemContainer.RemoveChildren();
    }

    public void addItemToContainer(Transform item)
    {
        _itemContainer.addChild(item, true);
		if (_data.anchorItemToBottom)
		{
			// Expects the item to be a RectTransform. Both anchors go to the container's bottom
			// centre, and the item is then raised by half its own height.
			var itemRect = (RectTransform)item;
			itemRect.anchorMin = new Vector2 (0.5f, 0);
			itemRect.anchorMax = new Vector2 (0.5f, 0);
			var pos = itemRect.localPosition;
			pos.y += RectTransformUtils.GetHeight(itemRect) * 0.5f; //top of it's item container
			itemRect.localPosition = pos;
		}
    }

    /// <summary>
    /// Lays the subitems out in a row centred on x = 0. Example: widths 20, 40 and 20 give a total
    /// of 80, so x starts at -40 and the centres land at -30, 0 and 30.
    /// </summary>
    public void allignItems()
    {
        //выравнивание
        var totalMCWidth = (float) 0;

        for (var i = 0; i < _item.subitems.Count; i++)
        {
            var subItem = _item.subitems[i].movieClip;
            totalMCWidth += RectTransformUtils.GetWidth(subItem);
        }
        
        var xpos = -totalMCWidth*0.5f;

        for (var i = 0; i < _item.subitems.Count; i++)
        {
            var subItem = _item.subitems[i].movieClip;
            var w = RectTransformUtils.GetWidth(subItem);
            xpos += w * 0.5f;
			var pos = subItem.localPosition;
			pos.x = xpos;
			subItem.localPosition = pos;
            xpos += w * 0.5f;
        }

    }

    public void gotoAndStop(int index)
    {
        _data.gotoAndStop(index);
    }

    public void showCups(int cupCount)
    {
        _data.showCups(cupCount);
    }

    public void stop()
    {
        _data.stop();
    }

    public void activate()
    {
        gameObject.SetActive(true);
    }
}
