/*
 * Connects a map door prefab to a TLocation. connect makes this door the location's view,
 * subscribes to its changes and pushes the door type, difficulty flag and door state into
 * DoorData. A click from DoorData plays the click sound and calls the location's onPress only when
 * the location is within reach of the active post. reconnect swaps the location and refreshes the
 * child activity bindings, which read the location through getSource under the name TLocation.
 */
using Engine.Bindings;
using mapLib;
using System;
using sound;
using utils;
using UMP;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class Door : NestedPrefab, Engine.Bindings.ISourceProvider
{
    [Inject]
    private readonly TSounds _tSounds;

    private DoorData _doorImp;

    private TLocation _location;

    public int locationId
    {
        get { return this._location.id; }
    }

    public bool isBonus
    {
        get { return this._doorImp.isBonus; }
    }

    /// <summary>
    /// Returns this GameObject's transform, while transformNew returns the transform of the
    /// instantiated DoorData object.
    /// </summary>
    public Transform transform
    {
        get
        {
            return this.gameObject.transform;
        }
    }

    public Transform transformNew
    {
        get
        {
            return this._doorImp.transform;
        }
    }

    protected override void instanceUpdated()
    {
        this._doorImp = instance.GetComponent<DoorData>();
        this._doorImp.init();
        // The click handler checks reachability when it runs, not when it is attached, so changes
        // to the post take effect right away.
        this._doorImp.OnDoorClicked += () => {
            if (isEnabledToPlay())
            {
                _tSounds.PlaySound(SoundConstants.BTN_CLICK, 0, false, 1);
                this._location.onPress();
            }
        };
    }

    public void connect(TLocation mapLocation)
    {
        this._location = mapLocation;
        this._location.view = this;
        this._location.OnChanged += this.OnChanged;
        refresh();
    }

    public void reconnect(TLocation mapLocation)
    {
        // Unsubscribes from the old location before connect subscribes to the new one, so only the
        // current location drives the animation.
        this._location.OnChanged -= this.OnChanged;
        connect(mapLocation);
        // Passing true includes inactive children, so bindings on hidden objects are refreshed
        // too.
        ObjectActivityBinding[] bindings = this.gameObject.GetComponentsInChildren<ObjectActivityBinding>(true);
        if (bindings == null)
        {
            return;
        }
        for (int i = 0; i < bindings.Length; i++)
        {
            bindings[i].refresh();
        }
    }

    public void OnDestroy()
    {
        if (this._location != null)
        {
            this._location.OnChanged -= this.OnChanged;
        }
    }

    private bool isEnabledToPlay()
    {
        // With an active post, only locations whose id is at most the post's level can be played:
        // a post level of 12 allows ids up to 12. Without an active post, every location can be
        // played.
        mapLib.TMap map = _location.map;
        Post post = map.Posts.activePost;
        if (null != post)
        {
            int level = post.getLevel();
            return this.locationId <= level;
        }
        return true;
    }

    private void refresh()
    {
        this._doorImp.setLevelType(this._location.doorType);
        // Counts as difficult only when the XML has a difficult attribute equal to 1; a missing
        // attribute reads as not difficult.
        this._doorImp.locationDifficul = this._location.location.xml.hasOwnProperty("difficult") && this._location.location.xml.attrAsInt("difficult") == 1;
        this.setDoorAnim(this._location.doorState);
    }

    private void OnChanged(string field, object oldVal, object newVal)
    {
        // Only doorState changes are handled, and their new value is unboxed as int.
        if (string.Equals(field, "doorState"))
        {
            this.setDoorAnim((int)newVal);
        }
    }

    public bool isActiveNoBonus()
    {
        return this._location.doorState == 2 && !this.isBonus;
    }

    private void setDoorAnim(int state)
    {
        // State 1 closes the door. State 2 plays the opening animation and shows the cursor unless
        // it is a bonus door. Any other value leaves the door unchanged.
        switch (state)
        {
            case 1:
                this._doorImp.setClosed();
                break;
            case 2:
                this._doorImp.playOpen();
                if (!this.isBonus)
                {
                    this._doorImp.showCursor();
                }
                break;
        }
    }

    public object getSource(string name)
    {
        if (string.Equals(name, "TLocation"))
        {
            return this._location;
        }
        return null;
    }
}
