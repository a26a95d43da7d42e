/*
 * Controls the player character in the kitchen scene. It walks to tapped objects one at a time
 * and, on arrival, trades items with them; it carries up to two items, or three when the user owns
 * item 10080. moveTo queues targets, and heroMoveTo tweens the character toward the current one.
 * onTweenComplete then calls giveItem, which exchanges items with devices, picks up or drops loose
 * items, or serves guests, and after that takes the next target or returns to idle. show picks a
 * clip whose suffix reflects how many hands are busy. A repeating timer walks the character back
 * to its default spot, and showHappyPers switches the flow into level-end mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using DigitalRuby.Tween;
using Engine.Time;
using itemsLib;
using Kitchen;
using Models;
using Net;
using Server;
using utils;
using sound;
using Zenject;
using app;

namespace kitchenLib
{
  public class TMyPers : TInteractiveObject
  {
    private readonly DiContainer _container;
    private readonly ILibrary _library;
    private readonly ITimersManager _timersManager;
    private readonly IMUser _user;
    private readonly IServerFacade _serverFacade;
    private readonly TSounds _tSounds;
    private readonly Engine.ILog _log;
    private readonly Engine.IRandom _random;
    internal MainGameView _kitchenView = null;
    /// <summary>
    /// FIFO of targets still to visit; the target currently being walked to sits in itemNow and has
    /// already been removed from this list.
    /// </summary>
    private List<TInteractiveObject> queItems = new List<TInteractiveObject>(); // its items turn to hero
    /// <summary>
    /// item1, item2 and item3 are the carried slots; giveItem and showItems keep the filled ones
    /// packed from item1 downward, and item3 is written to a held item only on the three-slot
    /// paths.
    /// </summary>
    public TItem item1 = null;
    public TItem item2 = null;
    public TItem item3 = null;
    private const string _IDLE_ANIMATION = "idle0";
    private const string _HAPPY_ANIMATION = "happy";
    private const string _SORROW_ANIMATION = "sorrow";
    /// <summary>
    /// Upper bound passed to the random range when startRandomAnimation picks an idleN_0 clip.
    /// </summary>
    private const int _IDLE_ANIMATION_COUNT = 4;
    Vector2Tween tweenPos = null;
    FloatTween scaleTween = null;
    /// <summary>
    /// These icon objects are rebuilt in showItems only when the id in the matching slot changes.
    /// </summary>
    TItem picItem1 = null; // pers npic left item
    TItem picItem2 = null;
    TItem picItem3 = null;
    XmlNode persXML = null;
    TInteractiveObject itemNow = null;
    /// <summary>
    /// Walkable area in persLayer space; heroMoveTo clamps every target X into it, and every target
    /// Y except the default position's.
    /// </summary>
    internal Rectangle rec;
    internal Vector2 startPos;
    internal float _bottomLimitY;
    private GirlView _heroClip;
    private Timer _heroShiftTimer;
    /// <summary>
    /// Ticks counted since a type 105 device was visited; -1 disarms the automatic walk home.
    /// </summary>
    private int _heroShiftTime;
    private Vector2 _defaultPosition;
    /// <summary>
    /// Number of timer ticks to wait before walking home, read from the "autoShift" XML attribute.
    /// </summary>
    private int _autoShiftTime;
    public bool enable3ItemCarry = false;
    private string currentAnimationName;
    private bool randomIdleStarted;

    /// <summary>
    /// Only resolves services; init must run before any other call, because the clip, the walkable
    /// area and the timer are created there.
    /// </summary>
    public TMyPers(DiContainer container)
    {
      _container = container;
      _log = _container.Resolve<Engine.ILog>();
      _tSounds = _container.Resolve<TSounds>();
      _user = _container.Resolve<IMUser>();
      _serverFacade = _container.Resolve<IServerFacade>();
      _library = _container.Resolve<ILibrary>();
      _timersManager = _container.Resolve<ITimersManager>();
      _serverFacade = _container.Resolve<IServerFacade>();
      _random = _container.Resolve<Engine.IRandom>();
    }

    public bool complete { get; private set; }
    public override Transform movieClip
    {
      get { return _heroClip != null ? _heroClip.transform : null; }
    }

    public Vector3 rewardInfPosition
    {
      // Reads through _heroClip, so it needs init to have created the clip.
      get { return _heroClip.rewardInfMarker.position; }
    }


    /// <summary>
    /// Builds the clip and reads placement from XML. A "persUnity" node holds scene coordinates
    /// used as they are. Otherwise the "pers" node is converted by shifting by (510, 300) and
    /// flipping Y, e.g. startX 610, startY 400 gives (100, -100), and rectY 350 gives (350 - 300 +
    /// 150) * -1 = -200.
    /// </summary>
    public void init(MainGameView kitchenView)
    {
      _kitchenView = kitchenView;

      string prefabName = "Girl";
      // Hero 3 uses the GirlRed prefab; every other hero value uses Girl.
      if (Game.instance.user.hero == 3)
      {
        prefabName = "GirlRed";
      }

      _heroClip = _library.createMovieClip(prefabName).GetComponent<GirlView>();
      UnityAdapter.addChild(_kitchenView.persLayer, _heroClip.transform, false);
      _heroClip.transform.localScale = Vector3.one*ReScaler.GetSpecialDimensionRatio();

      persXML = Game.instance.gameXML["persUnity"];

      if (persXML == null)
      {
        persXML = Game.instance.gameXML["pers"];
        startPos = new Vector2(XmlDataAdapter.attrAsFloat(persXML, "startX") - 510, (XmlDataAdapter.attrAsFloat(persXML, "startY") - 300)*-1f);
        rec = new Rectangle
        {
          x = XmlDataAdapter.attrAsFloat(persXML, "rectX") - 510,
          y = (XmlDataAdapter.attrAsFloat(persXML, "rectY") - 300 + 150)*-1f,
          width = XmlDataAdapter.attrAsFloat(persXML, "rectW"),
          height = XmlDataAdapter.attrAsFloat(persXML, "rectH")
        };
        // The "pers" layout uses a fixed bottom limit; the "persUnity" branch uses the rect's y
        // minus its height instead.
        _bottomLimitY = -220;
        RectAdapter.SetUnityPers(rec, false);
      }
      else
      {
        startPos = new Vector2(XmlDataAdapter.attrAsFloat(persXML, "startX"), XmlDataAdapter.attrAsFloat(persXML, "startY"));
        rec = new Rectangle
        {
          x = XmlDataAdapter.attrAsFloat(persXML, "rectX"),
          y = XmlDataAdapter.attrAsFloat(persXML, "rectY"),
          width = XmlDataAdapter.attrAsFloat(persXML, "rectW"),
          height = XmlDataAdapter.attrAsFloat(persXML, "rectH")
        };
        _bottomLimitY = rec.y - rec.height;
        RectAdapter.SetUnityPers(rec, true);
      }

      _defaultPosition = startPos;
      _autoShiftTime = XmlDataAdapter.attrAsInt(persXML, "autoShift", false);

      position = new Vector2(startPos.x, startPos.y);
      idle();

      // Starts disarmed, so the walk home only begins after a type 105 device has been visited.
      _heroShiftTime = -1;
      // Each tick adds one to _heroShiftTime in heroShiftTimerHandler, so autoShift is measured in
      // ticks of this timer.
      _heroShiftTimer = _timersManager.createTimer(1000, 0);
      _heroShiftTimer.onTimer += heroShiftTimerHandler;
      _heroShiftTimer.start();

      item1 = null;
      item2 = null;
      item3 = null;

      // Owning at least one item 10080 unlocks the third slot; find's result is used directly, so
      // the user's items must contain that id.
      var item = _user.items.find(10080);
      enable3ItemCarry = item.count > 0;

      _heroClip.connect(this);
      _heroClip.OnCurrentAnimationComplete.AddListener(OnCurrentAnimationComplete);
    }

    /// <summary>
    /// Once complete is set, finishing a clip walks the character home, or reports the end of the
    /// map when it is already there. Home is detected by comparing squared distances from the
    /// origin with Approximately. Before that, finishing the plain idle clip with empty hands
    /// switches to a random idle variant.
    /// </summary>
    void OnCurrentAnimationComplete()
    {
      if (complete)
      {
        if (!Mathf.Approximately(position.sqrMagnitude, _defaultPosition.sqrMagnitude))
        {
          heroMoveTo(_defaultPosition);
        } else
        {
          TKitchen.instance.onMapEndData();
        }
      }
      else if (currentAnimationName == _IDLE_ANIMATION && complete)
      {
        TKitchen.instance.onMapEndData();

      } else if (currentAnimationName == _IDLE_ANIMATION && item1 == null && item2 == null && item3 == null) {
        startRandomAnimation();
      }
    }

    /// <summary>
    /// Stops and unhooks the timer before destroying the clip, so no further tick handler runs
    /// against it.
    /// </summary>
    public override void free(object e = null)
    {
      _heroShiftTimer.stop();
      _heroShiftTimer.onTimer -= heroShiftTimerHandler;
      UnityEngine.Object.Destroy(_heroClip.gameObject);
    }

    /// <summary>
    /// Pauses or resumes the current clip and the movement tween together; scaleTween is not
    /// touched here.
    /// </summary>
    public void pause(bool paused)
    {
      if (paused)
      {
        _heroClip.currentAnimStop();
      }
      else
      {
        _heroClip.currentAnimPlay();
      }

      if (paused)
      {
        if (tweenPos != null) tweenPos.Pause();
      }
      else
      {
        if (tweenPos != null) tweenPos.Resume();
      }
    }

    /// <summary>
    /// Ignores a target already waiting in the queue, and does nothing when no kitchen instance
    /// exists.
    /// </summary>
    public void moveTo(TInteractiveObject item)
    {
      if (queItems.IndexOf(item) > -1 || TKitchen.instance == null) return;

      // With instant dish active, tapping an active guest spends one item 205 through the server,
      // lowers its local count and serves at once, without walking or queuing.
      if (TKitchen.instance.instantDish && item is TGuest && ((item as TGuest).activeClient))
      {
        _serverFacade.itemsUse(null, null, 205.ToString());
        Game.instance.user.items.find(205).count--;
        giveItem(item);
        return;
      }

      var tmpI = item as TItemDevice;
      // Visiting a type 105 device arms the walk-home counter; any other target disarms it.
      if (tmpI != null && tmpI.itemType == 105)
      {
        _heroShiftTime = 0;
      }
      else
      {
        _heroShiftTime = -1;
      }

      queItems.Add(item);

      // A walk starts only when no target is active; otherwise this one waits until
      // onTweenComplete takes it from the queue.
      if (itemNow == null)
      {
        itemNow = CollectionsAdapter.shift(queItems);
        moveToNext(itemNow.movieClip);
      }
    }

    /// <summary>
    /// When the target has no clip, no walk starts and itemNow stays assigned.
    /// </summary>
    private void moveToNext(Transform itemClip)
    {
      if (itemClip != null)
      {
        heroMoveTo(convertToLocal(itemClip.position));
      }
    }

    /// <summary>
    /// Converts a world position into persLayer local space, the same space used by position and
    /// rec.
    /// </summary>
    Vector2 convertToLocal(Vector3 itemClipPosition)
    {
      return _kitchenView.persLayer.InverseTransformPoint(itemClipPosition);
    }


    /// <summary>
    /// Clamps the target into rec, picks a direction clip, then tweens linearly at the XML speed,
    /// which defaults to 150. The duration is distance divided by speed, so 300 units at 150 take
    /// 2. A distance that rounds to 1 or less skips the tween and calls onTweenComplete
    /// immediately, so arrival handling still runs.
    /// </summary>
    void heroMoveTo(Vector2 pos)
    {
      float posScale = 1;

      if (pos == _defaultPosition) {
      } else if (pos.y < RectAdapter.bottom(rec))
      {
        pos.y = RectAdapter.bottom(rec);
      }
      else if (pos.y > RectAdapter.top(rec))
      {
        pos.y = RectAdapter.top(rec);
      }

      if (pos.x < rec.x)
      {
        pos.x = rec.x;
      }
      if (pos.x > RectAdapter.right(rec))
      {
        pos.x = RectAdapter.right(rec);
      }

      var direct = pos - position;

      show(getAnimationName(direct.x, direct.y));

      float speed = XmlDataAdapter.attrAsFloat(persXML, "speed");

      if (speed == 0) speed = 150;

      int time = Mathf.RoundToInt(direct.magnitude);

      if (time > 1)
      {
        tweenPos = _heroClip.gameObject.Tween("girlMove", position, pos,
                                              time / speed, TweenScaleFunctions.Linear,
                                              progress => { onTweenMove(progress.CurrentValue); },
                                              completition => { onTweenComplete(); }
        );

        if (posScale > 0)
        {
          scaleTween = _heroClip.gameObject.Tween("girlScale", 1, posScale,
                                                  time / speed, TweenScaleFunctions.Linear,
                                                  progres => { scale = Vector2.one * progres.CurrentValue; },
                                                  completion => { scaleTween = null; }
          );
        }
        else
        {
          scaleTween = null;
        }
      }
      else
      {
        tweenPos = null;
      }

      if (tweenPos == null)
        onTweenComplete();
    }

    /// <summary>
    /// Counts only while the counter is armed and no target is active; with autoShift 3, the third
    /// such tick disarms the counter and starts the walk home.
    /// </summary>
    void heroShiftTimerHandler(TimerEvent _event)
    {
      if (_heroShiftTime >= 0 && itemNow == null)
      {
        _heroShiftTime++;
        if (_heroShiftTime >= _autoShiftTime)
        {
          _heroShiftTime = -1;
          heroMoveTo(_defaultPosition);
        }
      }
    }

    /// <summary>
    /// Maps a movement vector to one of eight direction clips. Y is negated, the angle is converted
    /// to 0–360 degrees, and it is rounded to the nearest 45-degree sector, with 8 wrapping to 0.
    /// For example, (10, 0) is 0°, sector 0, clip "4", and (0, -10) is 90°, sector 2, clip "2". A
    /// zero vector returns the idle clip.
    /// </summary>
    string getAnimationName(float dX, float dY)
    {
      if (dX == 0 && dY == 0)
      {
        return _IDLE_ANIMATION;
      }

      dY = dY*-1;
      float atan2 = Mathf.Atan2(dY, dX)*180/(float) Math.PI;
      if (atan2 < 0) atan2 = 360 + atan2;
      Debug.Log("a = " + atan2);
      int a = Mathf.RoundToInt(atan2/45);

      if (a == 8) a = 0;

      switch (a)
      {
        case 0:
          return "4";
        case 1:
          return "3";
        case 2:
          return "2";
        case 3:
          return "1";
        case 4:
          return "0";
        case 5:
          return "7";
        case 6:
          return "6";
        default:
          return "5";
      }
    }

    private void onTweenMove(Vector2 newPos)
    {
      position = newPos;
    }

    /// <summary>
    /// Arrival step: interacts with the target, then continues with the next queued target, idles,
    /// or, once complete, reports the end of the map. On a walk home itemNow is null, and giveItem
    /// ignores it.
    /// </summary>
    private void onTweenComplete()
    {
      if (TKitchen.instance == null) return;

      TInteractiveObject obj = itemNow;

      giveItem(obj);
      itemNow = null;

      if (queItems.Count > 0)
      {
        itemNow = CollectionsAdapter.shift(queItems);
        moveToNext(itemNow.movieClip);
      }
      else if (!complete)
      {
        idle();
      }
      else
      {
        TKitchen.instance.onMapEndData();
      }
    }

    /// <summary>
    /// Resolves an interaction by target kind: device, loose item or guest. Paths that reach the
    /// end call showItems, which packs the slots, rebuilds the icons and replays idle.
    /// </summary>
    public void giveItem(TInteractiveObject item)
    {
      if (item == null) return;

      item.select = false;

      if (item is TItemDevice)
      {
        TItem tmpI0 = item1;
        TItem tmpI1 = item2;
        TItem tmpI2 = item3;

        TItemDevice dev = (TItemDevice)item;

        // A device with id 100 and nothing selected exchanges only the last filled slot (item3,
        // else item2, else item1) through setItem. It returns without refreshing the visuals.
        if ((dev.selectItem == null) && (dev.itemId == 100))
        {
          if (item3 != null)
          {
            item3 = dev.setItem(item3);
            TKitchen.instance.lastItemDev = dev;
          }
          else if (item2 != null)
          {
            item2 = dev.setItem(item2);
            TKitchen.instance.lastItemDev = dev;
          }
          else if (item1 != null)
          {
            item1 = dev.setItem(item1);
            TKitchen.instance.lastItemDev = dev;
          }
          return;
        }
        else if ((dev.selectItem == null) && (dev.itemType == 10020))
        {
          item1 = dev.setItem(item1);
          TKitchen.instance.lastItemDev = dev;
          if ((item1 != null) && (item2 != null))
          {
            if (enable3ItemCarry)
            {
              if (item3 != null)
              {
                item3 = item1;
                item2 = tmpI2;
                item1 = tmpI1;
              }
              else
              {
                item3 = dev.getItem(item1);
              }
            }
            else
            {
              item2 = item1;
              item1 = tmpI1;
            }
            return;
          }
        }

        // General exchange: each slot, from the last toward item1, is offered to setItem. When the
        // device has a selection, slots holding a dish are skipped. In three-slot mode, gaps are
        // then closed so the filled slots start at item1.
        if (!enable3ItemCarry)
        {
          if ((dev.selectItem == null) || (item2 == null) || (!item2.itsDish()))
          {
            item2 = dev.setItem(item2);
            TKitchen.instance.lastItemDev = dev;
          }
          if ((dev.selectItem == null) || (item1 == null) || (!item1.itsDish()))
          {
            TKitchen.instance.lastItemDev = dev;
            item1 = dev.setItem(item1);
          }
        }
        else
        {
          if ((dev.selectItem == null) || (item3 == null) || (!item3.itsDish()))
          {
            item3 = dev.setItem(item3);
            TKitchen.instance.lastItemDev = dev;
          }
          if ((dev.selectItem == null) || (item2 == null) || (!item2.itsDish()))
          {
            item2 = dev.setItem(item2);
            TKitchen.instance.lastItemDev = dev;
          }
          if ((dev.selectItem == null) || (item1 == null) || (!item1.itsDish()))
          {
            item1 = dev.setItem(item1);
            TKitchen.instance.lastItemDev = dev;
          }

          if (item1 == null)
          {
            item1 = item2;
            item2 = item3;
            item3 = null;
          }

          if (item2 == null)
          {
            item2 = item3;
            item3 = null;
          }
        }

        // When no slot changed, a second pass runs: empty slots ask getItem for an item, and dish
        // slots are offered to setItem. If item1 and item2 are still unchanged, the sad-customer
        // sound plays; in three-slot mode a changed item1 is rotated toward the end.
        if ((tmpI0 == item1) && (tmpI1 == item2) && (tmpI2 == item3))
        {
          if (!enable3ItemCarry)
          {
            if (item2 == null)
            {
              item2 = dev.getItem(item2);
            }
            else
            {
              if (item2.itsDish())
              {
                item2 = dev.setItem(item2);
                TKitchen.instance.lastItemDev = dev;
              }
            }
          }
          else
          {
            if (item2 != null)
            {
              if (item3 != null)
              {
                if (item3.itsDish())
                {
                  item3 = dev.setItem(item3);
                  TKitchen.instance.lastItemDev = dev;
                }
                if (item2.itsDish())
                {
                  item2 = dev.setItem(item2);
                  TKitchen.instance.lastItemDev = dev;
                }
              }
              else
              {
                item3 = dev.setItem(item3);
                // If setItem left the empty item3 unchanged, getItem is tried for it instead.
                if (tmpI2 == item3)
                {
                  item3 = dev.getItem(item3);
                }
              }
            }
            else
            {
              item2 = dev.getItem(item2);
            }
          }

          if (tmpI1 == item2)
          {
            if (item1 == null)
            {
              item1 = dev.getItem(item1);
            }
            else
            {
              if (item1.itsDish())
              {
                item1 = dev.setItem(item1);
                TKitchen.instance.lastItemDev = dev;
              }
            }

            if (tmpI0 == item1)
            {
              _tSounds.PlaySound(SoundConstants.VSADCUST, 0, true, 1.0f);
            }
            else
            {
              if (enable3ItemCarry)
              {
                tmpI2 = item1;
                item1 = (item2 != null) ? item2 : tmpI2;
                item2 = (item3 != null) ? item3 : tmpI2;
                item3 = (item3 != null) ? tmpI2 : null;
              }
            }
          }
        }
      }
      else if (item is TItem)
      {
        TItem tItem = (TItem)item;

        if (item1 == null)
        {
          item1 = tItem.clone();
          _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
        }
        else
        {
          if (!enable3ItemCarry)
          {
            if (item2 != null)
            {
              if (item2.itsDish())
              {
                if (!item1.itsDish())
                {
                  item1 = item2;
                  item2 = tItem.clone();
                  _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
                }
                else
                {
                  _tSounds.PlaySound(SoundConstants.BAD_CLICK, 0, true, 1.0f);

                }
              }
              else if (item1.itemId == tItem.itemId && item2.itemId == tItem.itemId)
              {
                _tSounds.PlaySound(SoundConstants.ITEM_DOWN, 0, false, 1.0f);
                item1 = null;
                item2 = null;
              }
              else if (item1.itemId == tItem.itemId)
              {
                item1 = item2;
                item2 = null;
                _tSounds.PlaySound(SoundConstants.ITEM_DOWN, 0, true, 1.0f);
              }
              else if (item2.itemId == tItem.itemId)
              {
                item2 = null;
                _tSounds.PlaySound(SoundConstants.ITEM_DOWN, 0, true, 1.0f);
              }
              else
              {
                item2 = item1;
                item1 = tItem.clone();
                _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
              }
            }
            else
            {
              item2 = tItem.clone();
              _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
            }
          }
          else
          {
            if (item2 == null)
            {
              item2 = tItem.clone();
              _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
            }
            else
            {
              if (item3 != null)
              {
                if (item3.itsDish())
                {
                  if (!item2.itsDish())
                  {
                    item2 = item3;
                    item3 = tItem.clone();
                    _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
                  }
                  else if (!item1.itsDish())
                  {
                    item1 = item2;
                    item2 = item3;
                    item3 = tItem.clone();
                    _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
                  }
                  else
                  {
                    _tSounds.PlaySound(SoundConstants.BAD_CLICK, 0, true, 1.0f);
                  }
                }
                else if (item1.itemId == tItem.itemId && item2.itemId == tItem.itemId && item3.itemId == tItem.itemId)
                {
                  _tSounds.PlaySound(SoundConstants.ITEM_DOWN, 0, false, 1.0f);
                  item1 = null;
                  item2 = null;
                  item3 = null;
                }
                else
                {
                  int id = tItem.itemId;
                  // Clears each matching slot from item3 toward item1, shifting later slots down
                  // after each removal, so item1 stays filled whenever anything remains.
                  if (item1.itemId == tItem.itemId || item2.itemId == id || item3.itemId == id)
                  {
                    if (item3.itemId == id) item3 = null;
                    if (item2.itemId == id)
                    {
                      item2 = item3;
                      item3 = null;
                    }
                    if (item1.itemId == id)
                    {
                      item1 = item2;
                      item2 = item3;
                      item3 = null;
                    }
                    _tSounds.PlaySound(SoundConstants.ITEM_DOWN, 0, true, 1.0f);
                  }
                  else
                  {
                    item3 = tItem.clone();
                    _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
                  }
                }
              }
              else
              {
                item3 = tItem.clone();
                _tSounds.PlaySound(SoundConstants.PICKUP_ITEM, 0, true, 1.0f);
              }
            }
          }
        }
      }
      else if (item is TGuest)
      {
        TGuest guest = (TGuest)item;

        if (TKitchen.instance.instantDish)
        {
          guest.autoServe();
          return;
        }

        if ((guest.getRecipeState <= 0) || !guest.activeClient) return;

        if (guest.getRecepies(item1))
        {
          item1 = item2;
          item2 = item3;
          item3 = null;
        }
        else if (guest.getRecepies(item2))
        {
          item2 = item3;
          item3 = null;
        }
        else if (enable3ItemCarry && guest.getRecepies(item3))
        {
          item3 = null;
        }
      }

      showItems();
    }

    /// <summary>
    /// Closes a gap at item1 first. Each icon is then rebuilt only when its slot or icon is missing
    /// or their ids differ, and the old icon is freed before being replaced. Ends by replaying
    /// idle.
    /// </summary>
    void showItems()
    {
      if (item1 == null && item2 != null)
      {
        item1 = item2;
        item2 = item3;
        item3 = null;
      }

      if ((picItem1 == null) || (item1 == null) || (picItem1.itemId != item1.itemId))
      {
        if (picItem1 != null) picItem1.free();
        picItem1 = null;
        if (item1 != null)
        {
          picItem1 = newTItem(item1.itemId);
          addItemInHero(null, item1, item2 != null ? item2 : null);
        }
      }

      if ((picItem2 == null) || (item2 == null) || (picItem2.itemId != item2.itemId))
      {
        if (picItem2 != null) picItem2.free();
        picItem2 = null;
        if (item2 != null)
        {
          picItem2 = newTItem(item2.itemId);
          addItemInHero(null, item2, item1 != null ? item1 : null);
        }
      }

      if (enable3ItemCarry)
      {
        if ((picItem3 == null) || (item3 == null) || (picItem3.itemId != item3.itemId))
        {
          if (picItem3 != null) picItem3.free();
          picItem3 = null;
          if (item3 != null)
          {
            picItem3 = newTItem(item3.itemId);
            addItemInHero(null, item3, item1 != null ? item1 : null);
          }
        }
      }
      idle();
    }

    public void idle()
    {
      show(_IDLE_ANIMATION);
    }

    /// <summary>
    /// The clip name is the base name plus a suffix for busy hands: "_2" when item2 is held, "_1"
    /// for item1 alone, "_0" when empty. For example, walking right with one item shows "4_1"; a
    /// held item3 does not change the suffix.
    /// </summary>
    public void show(string animationName)
    {
      currentAnimationName = animationName;
      string showName;

      if (item2 != null)
      {
        showName = animationName + "_2";
      }
      else if (item1 != null)
      {
        showName = animationName + "_1";
      } else
      {
        showName = animationName + "_0";
      }

      _heroClip.gotoAndStop(showName);

      if (item1 != null)
      {
        addItemInHero(null, item1, item2 != null ? item2 : null);
      }

      if (item2 != null)
      {
        addItemInHero(null, item2, item1 != null ? item1 : null);
      }

      if (item3 != null)
      {
        addItemInHero(null, item3, item1 != null ? item1 : null);
      }

    }

    private void addItemInHero(Transform __clip, TItem item, TItem otherItem)
    {
    }

    /// <summary>
    /// Always uses the empty-hands "_0" variant; it is called only when all slots are empty or
    /// right after showHappyPers clears them.
    /// </summary>
    private void startRandomAnimation()
    {
      _heroClip.gotoAndStop(string.Format("idle{0}_0", _random.Range(0, _IDLE_ANIMATION_COUNT)));
    }

    /// <summary>
    /// Stops any walk where it is and empties all slots without rebuilding icons. It then plays
    /// happy, followed by a random idle and the callback, or sorrow, where the callback is never
    /// invoked. It also sets complete, so later arrivals and clip ends send the character home and
    /// then report the end of the map.
    /// </summary>
    public void showHappyPers(Action onAnimationComplete, bool isPersHappy = true)
    {

      if (tweenPos != null)
      {
        tweenPos.Stop(TweenStopBehavior.DoNotModify);
        tweenPos = null;
      }
      item1 = null;
      item2 = null;
      item3 = null;

      if (isPersHappy)
      {
        _heroClip.gotoAndStop(_HAPPY_ANIMATION, s => {
          startRandomAnimation();
          if (onAnimationComplete != null)
          {
            onAnimationComplete();
          }
        });
      }
      else
      {
        _heroClip.gotoAndStop(_SORROW_ANIMATION);
      }
      _tSounds.PlaySound(SoundConstants.HAPPY_LEVEL_WIN, 0, true, 1.0f);
      complete = true;
    }

    /// <summary>
    /// Walks to the given destination, clamped by heroMoveTo like any other move.
    /// </summary>
    public void moveToDefaultPosition(Vector2 destination)
    {
      heroMoveTo(destination);
    }

    public void moveToDefaultPosition()
    {
      heroMoveTo(_defaultPosition);
    }

    /// <summary>
    /// Gets a new TItem from the container and initialises it with the id; the optional arguments
    /// go to init unchanged.
    /// </summary>
    private TItem newTItem(int id, MainGameView clip = null, Action<object> onPress = null, int _double = 0)
    {
      TItem item = _container.Resolve<TItem>();
      item.init(id, clip, onPress, _double);
      return item;
    }

    static void deleteAllChildren(Transform obj)
    {
      var childCount = obj.childCount;

      for (int i = childCount - 1; i >= 0; i--)
      {
        UnityEngine.Object.Destroy(obj.GetChild(i).gameObject);
      }
    }

    /// <summary>
    /// Shifts the local position by (x, y) and leaves z unchanged.
    /// </summary>
    static void advanceItemLocalPos(Transform obj, float x, float y)
    {
      Vector3 v = obj.localPosition;
      v.x += x;
      v.y += y;
      obj.localPosition = v;
    }

  } // clas
} // namespace
