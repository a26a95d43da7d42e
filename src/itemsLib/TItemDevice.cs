/*
 * Kitchen devices turn ingredients into dishes. setItem places an ingredient or takes back a
 * finished dish, and it checks the ingredient set against the level's recipes with getRecipies.
 * start and startCooking then launch a coroutine that calls onEnterFrame every 0.05 s to advance a
 * cooking timer and, after that, a burn timer. completeRes turns the recipe into a dish item, or
 * into a number of cups on special devices, and getItem hands those back one at a time. fireRes
 * replaces a dish that has burned. The fields busy, selectItem, selectItems and recipiesXML
 * together make up the device state that all of these methods read and change, and init must run
 * before any of them.
 */
using sound;
using Xmls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using utils;
using Engine.Time;
using Engine;
using Kitchen;
using kitchenLib;

namespace itemsLib
{
    public class TItemDevice : TItem
    {
        /// <summary>
        /// The finished or burnt dish sitting on the device; while it is null, the timer counts
        /// cooking time, and once it is set, the timer counts burn time.
        /// </summary>
        public TItem selectItem;
        /// <summary>
        /// The ingredients currently placed in the device; startCooking frees them and empties the
        /// list when cooking begins.
        /// </summary>
        public List<TItem> selectItems;
        /// <summary>
        /// True from startCooking until completeRes; while it is set, setItem and getItem hand back
        /// their argument untouched.
        /// </summary>
        public bool busy;

        private readonly ITime _time;
        private readonly ICoroutineHost _coroutineHost;
        private readonly ICheckItemDeviceId _checkItemDeviceId;

        /// <summary>
        /// Both limits are in milliseconds and are measured against startTime; a burn limit of 0
        /// means the dish never burns.
        /// </summary>
        private float maxProcTime = 0f;
        private float maxOutTime = 0f;
        /// <summary>
        /// Both are readings of _time.getTimer(); startTime marks the start of the current phase,
        /// and lastTime marks the last tick that was handled.
        /// </summary>
        private int startTime;
        private int lastTime;
        private bool _paused;

        private CoockingProgressBar progressBar;
        private readonly WaitForSeconds _coockingDelay = new WaitForSeconds(0.05f);

        /// <summary>
        /// The number of ready portions waiting on a special device, which getItem hands out one at
        /// a time.
        /// </summary>
        private int _cupsCount = 0;
        /// <summary>
        /// The recipe being cooked, which is a product node that holds "recipes"; null while no
        /// valid ingredient set is present.
        /// </summary>
        private XmlNode recipiesXML;


        /// <summary>
        /// The id of the recipe chosen for devices that have a "cups" attribute; the bread-maker
        /// type hands this out instead of its fixed dishId.
        /// </summary>
        private int _dishVariants = 0;

        public TItemDevice(ITime time, ICoroutineHost coroutineHost, ICheckItemDeviceId checkItemDeviceId)
        {
            _time = time;
            _coroutineHost = coroutineHost;
            _checkItemDeviceId = checkItemDeviceId;
        }

        public ItemDeviceView clip { get; private set; }
        public override List<TItem> subitems
        {
            get
            {
                return selectItems;
            }
        }

        bool _isDishBurns = false;
        public bool isDishBurns {
            set
            {
                _isDishBurns = value;
                // The burn limit is the device factor times the recipe burnTime times the kitchen
                // factor, in ms. For example, 2 × 5 × 1 × 1000 gives 10000. instantCook, a missing
                // device factor or a missing recipe sets the limit to 0, so the dish never burns.
                if (value && !TItemDevice.instantCook)
                {
                    if (XmlDataAdapter.attrAsInt(itemXML, "dishBurnFactor") !=0 && recipiesXML != null)
                    {
                        maxOutTime = (int)(
                            XmlDataAdapter.attrAsInt(itemXML, "dishBurnFactor")
                            * XmlDataAdapter.attrAsInt(recipiesXML, "burnTime")
                            * TKitchen.instance.dishBurnFactor * 1000
                            );
                    }
                    else { maxOutTime = 0; }
                }
                else
                {
                    maxOutTime = 0;
                }
            }
            get
            {
                return _isDishBurns;
            }
        }

        // Тип приготовляемого прибора (TypeId из items.xml) (для частично совпадающих элементов используется значение <type>)
        public int itemType { get; private set; }

        /// <summary>
        /// Unlike the base class, this never falls back to the picture clip; it is null until init
        /// finds the device clip.
        /// </summary>
        public override Transform movieClip
        {
            get
            {
                if (clip != null)
                {
                    return clip.transform;
                }
                return null;
            }
        }
        public override void init(int id, MainGameView clipKitchen = null, Action<object> onPress = null, int _double = 0)
        {
            // The base init must run first, because everything below reads itemXML, which it
            // fills.
            base.init(id, clipKitchen, onPress, _double);
			// Device clips are named by id, with the _double index added when it is set. For
			// example, id 10110 with _double 2 gives "_10110_2_".
			string clipName = "_" + XmlDataAdapter.attrAsString(itemXML, "id") + "_";
			if(_double != 0)
			{
				clipName += _double + "_";
			}
            clip = clipKitchen.findDevice(clipName).GetComponent<ItemDeviceView>();
            clip.activate();
            clip.stop();

            clip.gameObject.SetActive(true);
            clip.mouseEnabled = true; // Чтоб до метода Reset отработать секунды обучалки по приготовлению продуктов
            // When the device's view is destroyed, the item frees itself through the handler
            // below.
            clip.OnDeviceItemDestroyAction += OnDeviceItemDestroyAction;

            if (clip != null)
            {
                clip.connect(this);
            }

            selectItems = new List<TItem>();
            // TypeId из items.xml. Для частично совпадающих (порфирная миска и керамическая хлебница) - используется атрибут <type>
            itemType = XmlDataAdapter.attrAsInt(itemXML, "type");
            if (itemType == 0)
            {
                itemType = itemId;
            }

            // Each device gets its own progress bar, hidden until progress() first shows it and
            // placed under the clip's "progressBar" child.
            progressBar = TItem._library.createMovieClip("PicProgressBar").GetComponent<CoockingProgressBar>();
            progressBar.gameObject.SetActive(false);

            Transform holder = UnityAdapter.FindChildRecursive(clip.instance.transform, "progressBar");
            UnityAdapter.addChild(holder, progressBar.transform);


            startAndStopAnimation(false);
            clip.gotoAndStop(0);
            clip.showCups(_cupsCount);
        }

        private void OnDeviceItemDestroyAction()
        {
            // Unsubscribes before freeing, so the handler runs at most once for this view.
            clip.OnDeviceItemDestroyAction -= OnDeviceItemDestroyAction;
            free();
        }

        public override void Reset()
        {
            // Stops the timer loop and its coroutine before clearing the state the loop reads.
            if (_cookingProcessor != null)
            {
                stopCooking();
                _coroutineHost.StopCoroutine(_cookingProcessor);
                _cookingProcessor = null;
            }
            busy = false;

            if (clip != null)
            {
                clip.ClearItems();

                Transform holder = UnityAdapter.FindChildRecursive(clip.instance.transform, "coverHolder");
                if (holder != null)
                {
                    UnityAdapter.RemoveChildren(holder);
                }

                holder = UnityAdapter.FindChildRecursive(clip.instance.transform, "progressBar");
                if (holder != null)
                {
                    UnityAdapter.RemoveChildren(holder);
                }
            }

            if (selectItems != null)
            {
                selectItems.Clear();
            }
        }

        public override void free()
        {
            base.free();
            // Ending the loop flag and stopping the coroutine also prevents later ticks from
            // touching the views that base.free has just destroyed.
            stopCooking();
            if (_cookingProcessor != null)
            {
                _coroutineHost.StopCoroutine(_cookingProcessor);
                _cookingProcessor = null;
            }
        }

        /// <summary>
        /// Returns whatever the caller should now hold: the argument when it is refused, a dish
        /// taken off the device, an ingredient taken back, or null when the argument was thrown
        /// away.
        /// </summary>
        public TItem setItem(TItem item)
        {
            if (busy)
            {
                return item;
            }

            // The device with id 100 consumes any item: it frees the item and returns null.
            if (itemId == 100) // ведро
            {
                if (item != null)
                {
                    item.free();
                }
                tSounds.PlaySound("audioSwf_snd_intotrash");
                return null;
            }

            // While the bread-maker type still holds portions, no new ingredient is taken.
            if (itemType == 10110 && _cupsCount > 0) // хлебопечка
            {
                return item;
            }

            TMyPers persData = TKitchen.instance.myPers;

            // For restartable devices with both hands full, the item is kept; if no portions are
            // waiting, getItem restarts the device instead.
            if (_checkItemDeviceId.enableRestartDevices(itemType))
            {
                if (persData.item1 != null && persData.item2 != null)
                {
                    if (_cupsCount == 0)
                    {
                        getItem();
                    }
                    return item;
                }
            }

            // The finished dish and its recipe are saved, so they can be put back if the new
            // ingredient matches no recipe.
            TItem oldItem = selectItem;
            XmlNode oldRecipies = recipiesXML;
            if (oldItem != null)
            {
                recipiesXML = null;
            }
            selectItem = null;

            if (oldItem != null && selectItems.Count > 0)
            {
                selectItems.Remove(oldItem);
            }

            // getDish unhooks the old dish's clip from the device; the caller takes ownership of
            // it.
            oldItem = getDish(oldItem); // Возвращаем снятое с плиты блюдо

            if (item == null) // нажали не на ингредиент
            {
                return oldItem;
            }

            for (int i = 0; i < selectItems.Count; i++)
            {
                TItem selecteItem = selectItems[i];
                // Putting in an ingredient that is already there is refused; the caller gets the
                // removed dish if there was one, or else its own item.
                if (item.itemId == selecteItem.itemId) // пытаемся положить в прибор тот же ингредиент, который в нем есть
                {
                    if (oldItem != null)
                    {
                        return oldItem;
                    }
                    return item;
                }
            }

            // The device type 10020 holds one ingredient at a time: it swaps the current
            // ingredient back to the player, but only if the player has a free hand.
            if (itemType == 10020 && selectItems.Count > 0)
            {
                if (persData.item1 == null || persData.item2 == null || (persData.enable3ItemCarry && persData.item3 == null))
                {
                    return item;
                }
                oldItem = getItem(selectItems[0]);
            }


            // The item is added only so the recipe can be looked up, and it is popped again
            // whatever the result; a copy is added later.
            selectItems.Add(item);
            XmlNode result = getRecipies(selectItems, TKitchen.instance.prodIds, app.Game.instance.products);


            // With no matching recipe, the old dish and recipe are restored and the caller keeps
            // its item. The type 10020 continues even with a null recipe.
            if (result == null && itemType != 10020)
            {
                selectItems.pop();
                if (oldItem != null)
                {
                    recipiesXML = oldRecipies;
                    returnDish(oldItem);
                }
                return item;
            }

            recipiesXML = result;

            result = null;

            selectItems.pop();

            if (XmlDataAdapter.attrAsInt(itemXML, "cups") > 0)
            {
                _dishVariants = XmlDataAdapter.attrAsInt(recipiesXML, "id");
            }

            tSounds.PlaySound("audioSwf_snd_swapitems");

            if (item != null)
            {
                // The device keeps a fresh copy with the same premium, and the caller's item is
                // not put into the list.
                TItem cp = newTItem(item.itemId);
                cp.premium = item.premium;
                selectItems.Add(cp);
                productOperation(cp.movieClip);
            }

            // start begins cooking only if the recipe's ingredients are all present; otherwise the
            // ingredients just wait in the device.
            start();

            return oldItem;
        }

        // Возвращает блюдо
        private void returnDish(TItem oldItem = null)
        {
            // Used when a swap fails: the saved dish becomes selectItem again and its clip is
            // re-attached.
            selectItem = oldItem;
            productOperation(oldItem.movieClip);
        }

        // Снимаем блюдо с устройства
        private TItem getDish(TItem oldItem = null)
        {
            // Called with null, it takes the device's own dish and clears both selectItem and the
            // recipe.
            if (oldItem == null)
            {
                oldItem = selectItem;
                selectItem = null;
                recipiesXML = null;
            }

            // The clip is only detached when it is still parented, so a second call on the same
            // dish does nothing.
            if (oldItem != null && oldItem.movieClip.parent != null)
            {
                productOperation(oldItem.movieClip, false);
            }

            if (selectItems.Count == 0)
            {
                clip.gotoAndStop(0);
            }

            return oldItem;
        }

        protected override void OnSelect(bool selected)
        {
            if (_checkMark == null)
            {
                _checkMark = _library.createMovieClip("checkmark");
                // The checkmark goes under a "Canvas" child when there is one, and otherwise under
                // the clip's first child.
                Transform canvas = UnityAdapter.FindChildRecursive(movieClip, "Canvas");
                if (canvas == null)
                {
                    canvas = movieClip.GetChild(0);
                }
                UnityAdapter.addChild(canvas, _checkMark);
            }
            _checkMark.gameObject.SetActive(selected);
        }

        // Снимает обрабокту
        public TItem getItem(TItem oldItem = null)
        {
            // Returns the item the player receives; while busy, the argument comes back unchanged.
            if (busy)
            {
                return oldItem;
            }

            // These three types hand out a new dishId item on every call and keep no count.
            if (itemType == 10105 || itemType == 10178 || itemType == 10185) //кантрифрица, свч, пресс
            {
                return newTItem(XmlDataAdapter.attrAsInt(itemXML, "dishId"));
            }

            
            // For special devices, a waiting portion is given out and the frame shows the
            // remaining count plus one. For example, going from 3 cups to 2 shows frame 3.
            if (_checkItemDeviceId.allSpecialDevices(itemType))
            {
                if (_cupsCount > 0)
                {
                    _cupsCount--;

                    clip.gotoAndStop(_cupsCount + 1);
                    clip.showCups(_cupsCount);

                    if (itemType == 10110) // хлебопечка
                    {
                        return newTItem(_dishVariants);
                    }

                    return newTItem(XmlDataAdapter.attrAsInt(itemXML, "dishId"));
                }

                // With no portions left, the device restarts itself by adding its dishId item as
                // the ingredient and calling start, unless it is a no-restart type and both hands
                // are full.
                if (_checkItemDeviceId.disableRestartDevices(itemType) && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                {
                    return oldItem;
                }

                clip.gotoAndStop(_cupsCount + 1);
                clip.showCups(_cupsCount);

                if (itemType != 10110) //хлебпечка
                {
                    selectItems.Add(newTItem(XmlDataAdapter.attrAsInt(itemXML, "dishId")));
                }
                start();
                return oldItem;
            }

            if (selectItems != null && selectItems.Count > 0) // или чанел 10020
            {
                // Ordinary devices give back their last ingredient and detach its clip.
                oldItem = selectItems.pop();
                if (oldItem != null && oldItem.movieClip.parent != null)
                {
                    productOperation(oldItem.movieClip, false);
                }
            }
            return oldItem;
        }

        private void start()
        {
            // Placing or taking items always clears the selection before the recipe checks run.
            select = false;
            if (selectItems.Count == 0)
            {
                return;
            }

            // проверяем что это прибор из списка (кофеварка, хлебопечка, ...)
            if (recipiesXML == null && _checkItemDeviceId.singleRecipeDevices(itemType))
            {
                // Single-recipe devices such as the coffee maker need no ingredient match; their
                // recipe is the node for the device's own dishId.
                recipiesXML = app.Game.instance.user.items.find(XmlDataAdapter.attrAsInt(itemXML, "dishId")).xml;
            }

            if (recipiesXML == null)
            {
                return;
            }

            // Cooking waits until at least as many ingredients are present as the recipe lists as
            // "prod" children. The partial recipe is dropped here and found again by the next
            // setItem.
            if (XmlDataAdapter.countChildrenOfType(recipiesXML["recipes"], "prod") > selectItems.Count)
            {
                recipiesXML = null;
                return;
            }

            if (XmlDataAdapter.attrAsString(itemXML, "multishape") == "true") // показ окна выбора формы
            {
                // Multishape devices ask for a shape first; cooking starts only from the popup
                // callback.
                Engine.Window window = _uiManager.showWindow(typeof(CookiesShapePopup), -1, multiShapeRecipe);
                ((ICookiesShapeModel)window.model).setData(recipiesXML);
            }
            else
            {
                if (itemXML["procClip"] != null)
                {
                    string sound = XmlDataAdapter.attrAsString(itemXML["procClip"], "sound");
                    tSounds.PlaySound(sound);
                }

                startCooking();
            }
        }

        // позволяем выбрать форму блюда
        private void multiShapeRecipe(Engine.Window sender, object result)
        {
            // A non-positive result from the popup means no shape was picked, so nothing is cooked
            // and the ingredients stay.
            int resId = (int)result;
            if (resId > 0)
            {
                // The chosen shape id is resolved to its product node in the game items, which
                // replaces the recipe matched earlier.
                recipiesXML = XmlDataAdapter.findChild(app.Game.instance.gameXML["items"], x => x.Name == "prod" && XmlDataAdapter.attrAsInt(x, "id") == resId);
                startCooking();
            }
        }

        #region Coockprocess routine
        private Coroutine _cookingProcessor;
        private bool _isCooking;

        private void startCooking()
        {
            if (recipiesXML == null)
            {
                return;
            }
            // Any dish still on the device is discarded before a new one begins.
            if (selectItem != null)
            {
                selectItem.free();
                selectItem = null;
            }
            // The new dish's premium is the sum of the ingredient premiums. For example, 0.1 and
            // 0.2 give 0.3, which completeRes copies onto the dish.
            premium = 0;
            for (int i = 0; i < selectItems.Count; i++)
            {
                TItem item = selectItems[i];
                premium += item.premium;
                item.free();
            }
            selectItems.Clear();



            // The cooking frame depends on the device: frame 5 for three-dish devices, 4 for
            // two-dish devices and 2 for the rest; single-frame clips are left alone.
            if (clip.totalFrames > 1)
            {
                if (_checkItemDeviceId.threeDishesDevices(itemType)) //если кофеварка или хлебопечка
                {
                    clip.gotoAndStop(5);
                }
                else if (_checkItemDeviceId.twoDishesDevices(itemType))
                {
                    clip.gotoAndStop(4);
                }
                else
                {
                    clip.gotoAndStop(2);
                }
                startAndStopAnimation(true);
            }

            progress(0);

            // флаг мгновенного приготовления блюд
            maxProcTime = instantCook ? 0f : XmlDataAdapter.attrAsFloat(itemXML, "cookingFactor") * XmlDataAdapter.attrAsFloat(recipiesXML, "cookingTime") * 1000;

            if (TKitchen.instance.cookingFactor > 0)
            {
                maxProcTime *= TKitchen.instance.cookingFactor;
            }

            // Если обучалка активна, время готовки из файла-обучалки
            if (TKitchen.instance.cookingFactorFromTutorial > 0)
            {
                maxProcTime = TKitchen.instance.cookingFactorFromTutorial;
                TKitchen.instance.cookingFactorFromTutorial = 0;
            }

            // Setting this property computes maxOutTime from the recipe that was just chosen, so
            // it must come after recipiesXML is set.
            isDishBurns = true;
            startTime = _time.getTimer();
            lastTime = startTime;

            busy = true;
            _cookingProcessor = _coroutineHost.StartCoroutine(coockingProcessor());
        }

        /// <summary>
        /// Runs until stopCooking clears _isCooking; the flag is checked only after each 0.05 s
        /// wait, so one more tick can still run after a stop.
        /// </summary>
        private IEnumerator coockingProcessor()
        {
            _isCooking = true;
            while(_isCooking)
            {
                yield return _coockingDelay;
                onEnterFrame();
            }
            _cookingProcessor = null;
        }

        private void stopCooking()
        {
            _isCooking = false;
        }

        private void onEnterFrame()
        {
            // Each step needs more than 50 ms of timer time since the last one handled, in
            // addition to the coroutine's delay.
            if (_time.getTimer() - lastTime > 50)
            {
                int timeProc = _time.getTimer() - startTime;

                // Смещаем частоту таймера, если игра на паузе
                if (_paused)
                {
                    startTime += _time.getTimer() - lastTime;
                    lastTime = _time.getTimer();
                    return;
                }

                if (recipiesXML == null)
                {
                    stopCooking();
                    progressBar.gameObject.SetActive(false);
                }
                else if (selectItem == null)
                {
                    // процесс готовки блюда
                    if (timeProc <= maxProcTime)
                    {
                        // blue
                        progress((timeProc / maxProcTime) * 100, true);
                    }
                    else
                    {
                        completeRes();
                    }
                }
                else
                {
                    // red
                    if (timeProc <= maxOutTime)
                    {
                        progress((timeProc / maxOutTime) * 100, false);
                    }

                    // process Is Burning out
                    else
                    {
                        fireRes();
                    }
                }
                lastTime = _time.getTimer();
            }
        }
        #endregion

        // Блюдо сгорает
        public void fireRes()
        {
            // The burning device is recorded on the kitchen before the dish is replaced.
            if (TKitchen.instance != null)
            {
                TKitchen.instance.lastItemDev = this;
            }

            startAndStopAnimation(false);

            if (clip != null && clip.totalFrames > 2)
            {
                clip.gotoAndStop(3);
            }

            tSounds.PlaySound(SoundConstants.CATCHFIRE);

            stopCooking();

            progressBar.gameObject.SetActive(false);

            // The dish is swapped for a new item built from id 0, which the player then removes
            // like any other dish.
            if (selectItem != null)
            {
                TKitchen.instance.dishBurned();
                productOperation(selectItem.movieClip, false);
                selectItem.free();
                selectItem = newTItem(0);
                productOperation(selectItem.movieClip);
            }
        }

        // Блюдо готово (но может еще подгореть)
        public void completeRes()
        {
            //was started
            if (!busy && itemType != 10050)
            {
                return;
            }

            tSounds.PlaySound("audioSwf_snd_dish_finished");

            busy = false;
            startAndStopAnimation(false);

            // Special devices produce portions instead of a dish item: 1 portion when oneCupOnly
            // is set, and otherwise the device's "cups" attribute. For example, 3 cups shows frame
            // 4.
            if (_checkItemDeviceId.allSpecialDevices(itemType))
            {
                _cupsCount = oneCupOnly ? 1 : XmlDataAdapter.attrAsInt(itemXML, "cups");
                clip.gotoAndStop(_cupsCount + 1);
                clip.showCups(_cupsCount);
                startTime = _time.getTimer();
                stopCooking();
                progressBar.gameObject.SetActive(false);
            }
            else
            {
                clip.gotoAndStop(1);
                // Ordinary devices turn the recipe into a dish item that carries the summed
                // ingredient premium.
                selectItem = newTItem(XmlDataAdapter.attrAsInt(recipiesXML, "id"));
                selectItem.premium = premium;
                productOperation(selectItem.movieClip);
                startTime = _time.getTimer();
                // The loop keeps running only if the dish can burn; with a burn limit of 0, the
                // finished dish stays on the device indefinitely.
                if (maxOutTime == 0)
                {
                    stopCooking();
                    progressBar.gameObject.SetActive(false);
                }
            }
        }

        // прогресс готовки
        private void progress(float percent, bool firstBar = true)
        {
            // Clamps the value, so a tick landing just past the limit still shows a full bar.
            if (percent > 100)
            {
                percent = 100;
            }
            if (progressBar != null)
            {
                progressBar.gameObject.SetActive(true);
                progressBar.setProgress(percent, firstBar);
            }
        }

        // Процесс готовки идет, но игра на паузе
        public void pause(bool paused) { _paused = paused; }

        #region internal routines

        // Returns recipe XML if item combination exists in product lists current level
        // Otherwise returns null

        private XmlNode getRecipies(List<TItem> items, List<int> lvlProductsIds, Dictionary<string, XmlNode> listAllProducts)
        {
            // Candidates are level products whose recipes list this device's itemType and every
            // selected item as a "prod". When several match, the first one whose prod count equals
            // the number of items wins, and otherwise the first match. For example, with recipes
            // {1,2} and {1} and items {1}, the recipe {1} is returned.
            int iListIds = lvlProductsIds.Count;
            int iItemsCount = items.Count;
            bool found;
            List<XmlNode> readyItems = new List<XmlNode>();
            for (int i = 0; i < iListIds; i++)
            {
                // The products dictionary is indexed by id, so every level id must have an entry
                // there.
                XmlNode prItem = listAllProducts[lvlProductsIds[i].ToString()];
                if (prItem == null)
                {
                    continue;
                }
                if (prItem["recipes"] == null)
                {
                    continue;
                }
                XmlElement recipiesXml = prItem["recipes"];
                // данный прибор должен присутсвовать
                if (XmlDataAdapter.findChild(recipiesXml, x => x.Name == "item" && XmlDataAdapter.attrAsInt(x, "id") == itemType) == null)
                {
                    continue;
                }
                found = true;
                for (int j = 0; j < iItemsCount; j++)
                {
                    // обязательные ингредиенты блюда
                    if (XmlDataAdapter.findChild(recipiesXml, x => x.Name == "prod" && XmlDataAdapter.attrAsInt(x, "id") == items[j].itemId) == null)
                    {
                        found = false;
                    }
                }
                if (found)
                {
                    readyItems.Add(prItem);
                }
            }

            int iReadyCount = readyItems.Count;
            if (iReadyCount < 1)
            {
                return null;
            }
            if (iReadyCount > 1)
            {
                for (int i = 0; i < iReadyCount; i++)
                {
                    if (XmlDataAdapter.countChildrenOfType(readyItems[i]["recipes"], "prod") == items.Count)
                    {
                        return readyItems[i];
                    }
                }
            }
            return readyItems[0];
        }

        private void productOperation(Transform item, bool add = true)
        {
            // Adding parents the clip into the device container, and removing unparents it; either
            // way, the remaining items are re-aligned.
            if (add)
            {
                clip.addItemToContainer(item);
            }
            else
            {
                item.SetParent(null);
            }
            clip.allignItems();
        }

        private void startAndStopAnimation(bool animationStart)
        {}

        public void turnOnAnimation()
        {
            _log.logWarning("NOT IMPLEMENTED");
        }

        private TItem newTItem(int id)
        {
            // A new item made without a kitchen view, so TItem.init gives it a standalone picture
            // clip.
            TItem item = _container.Resolve<TItem>();
            item.init(id, null, null, 0);
            return item;
        }

        #endregion

        #region singlerecipe handling

        /// <summary>
        /// Static flags shared by every device: instantCook makes both cooking and burning take no
        /// time, and oneCupOnly limits special devices to a single portion.
        /// </summary>
        public static bool instantCook;
        public static bool instantCookShowTutorial;
        public static bool oneCupOnly;

        #endregion

    }
}
