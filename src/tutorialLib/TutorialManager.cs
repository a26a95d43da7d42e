/*
 * Runs the in-game tutorial as a polling state machine. initialization loads every tutorial step
 * node from the game XML into a table keyed by step number and registers one handler per step id.
 * startTutorial then picks the checkpoints the user has not finished and starts a timer. On every
 * tick each handler is called with its own id, and it acts only when checkStep says the id is the
 * awaited step or a checkpoint that may start, and when the kitchen, guest or window state it
 * waits for is present. Acting means calling setStep, which records and reports the step and
 * builds the highlight mask, and usually next, which moves _step on; the handlers share _step,
 * _currentStep, the checkpoint table, the _stepChecks guards, _blockOtherSteps and the kitchen and
 * game pause flags.
 */
using Engine;
using Engine.Localization;
using Engine.Time;
using Kitchen;
using kitchenLib;
using rewardLib;
using app;
using ui;
using utils;
using System;
using UnityEngine;
using System.Collections;
using Server;
using Net;
using System.Xml;
using System.Collections.Generic;
using itemsLib;
using Engine.Network;
using LitJson;
using Zenject;
using mapLib;

namespace tutorialLib
{
    /// <summary>
    /// Used as a dependency-injected object. Nothing happens until initialization is called; after
    /// that, the timer created in startTutorial keeps calling the step handlers until stop detaches
    /// timerTic, and restart attaches it again.
    /// </summary>
    public class TutorialManager
    {
        /// <summary>
        /// Every [Inject] field is filled by the container after construction, so initialization
        /// must not run before injection has completed; setStep and the handlers read these fields
        /// on every tick.
        /// </summary>
        [Inject]
        private readonly ILocalization _localization;

        [Inject]
        private readonly ITimersManager _timerManager;

        [Inject]
        private readonly ILog _log;

        [Inject]
        private readonly IServerFacade _serverFacade;

        [Inject]
        private readonly IUIManager _uiManager;

        [Inject]
        private readonly IUIView _uiview;

        /// <summary>
        /// Starts the delayedCall coroutines, because this plain class has no MonoBehaviour of its
        /// own to run them on.
        /// </summary>
        [Inject]
        private readonly ICoroutineHost _coroutineProvider;

        /// <summary>
        /// The overlay that draws the mask, text and buttons. setStep turns its Visible flag on,
        /// free and hide turn it off, and several chains switch tutorialView.maskRaycast off at
        /// their start and on again later.
        /// </summary>
        [Inject]
        private readonly Tutorial _tutorial;

        /// <summary>
        /// Step id the tutorial is waiting for; it is -1 until startTutorial finds an open
        /// checkpoint. setStep sets it to the step being shown, and next then moves it to the XML
        /// 'to' target or one higher.
        /// </summary>
        private int _step;
        /// <summary>
        /// Id of the step whose mask setStep last built. setStep returns early while this equals
        /// _step, so a handler that keeps matching on later ticks neither rebuilds the mask nor
        /// sends progress again.
        /// </summary>
        private int _currentStep;
        /// <summary>
        /// Booster id chosen by the first step of a booster chain (1001, 1601, 4901) and looked up
        /// again by the step after it (1002, 1602, 4902) to test whether that same booster has been
        /// checked.
        /// </summary>
        private int _selectTiemId;
        /// <summary>
        /// Index 0 or 1 into TGuest.guestsNow, chosen by step 609 and read by step 610, so both
        /// steps watch the same guest.
        /// </summary>
        private int _servedGuestIndex;

        /// <summary>
        /// Checkpoints that may still start, keyed by their first step id. Each value is {
        /// checkpoint name as string, needLevel as int or -1 }. setStep removes an entry once its
        /// step is shown, so within one run a checkpoint starts at most once.
        /// </summary>
        private Dictionary<int, object[]> _activeCheckPoint;
        /// <summary>
        /// One-shot guards keyed by the step id as a string, set by handlers whose condition would
        /// otherwise keep matching. isStepPassed reads them, and free clears every one of them, so
        /// a guard only lasts until the next standby or hideTutorial step or the next free.
        /// </summary>
        private Dictionary<string, bool> _stepChecks;
        /// <summary>
        /// Maps step id to its handler. timerTic calls each handler with its own key on every tick,
        /// and the handler itself decides through checkStep whether it is its turn.
        /// </summary>
        private Dictionary<int, Action<int>> _tutorialFunctions;

        /// <summary>
        /// Raised through WindowModelHelper.safeCall with
        /// GameEventsManager.TUTORIAL_FIRST_LEVEL_DONE and the string "108" when step 108
        /// completes.
        /// </summary>
        public Action<string, object, object> OnChanged { get; set; }

        /// <summary>
        /// Set by step21 to record which hand held the item whose itemId is 0: true for item1,
        /// false for item2. Step 22 then waits until that same hand is empty.
        /// </summary>
        private bool _burnTutorialIsFist;
        /// <summary>
        /// While true, checkStep will not let any checkpoint step start, but the chain already
        /// running still advances because its steps match through _step. Chains set it at their
        /// first step and clear it at their last.
        /// </summary>
        private bool _blockOtherSteps;

        /// <summary>
        /// Makes initialization run only once; a second call returns before re-reading the XML or
        /// creating a second timer.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// XML node of the step last passed to setStep. next reads its 'to' attribute, so a handler
        /// must call setStep before next for the jump to come from the right step.
        /// </summary>
        private XmlNode _stepXML;
        /// <summary>
        /// Tutorial step nodes keyed by their 'step' attribute. setStep indexes this with the step
        /// id, so every handler id that reaches setStep needs a node here or the lookup throws.
        /// </summary>
        private Dictionary<int, XmlNode> _tutorialStepsData;
        /// <summary>
        /// Polling timer created in startTutorial. It stays null when no checkpoint was open, in
        /// which case stop and restart do nothing.
        /// </summary>
        private Engine.Time.Timer _timer;
        /// <summary>
        /// Checkpoint names read from the comma-separated 'checkPoint' attribute of the tutorial
        /// root node, in attribute order.
        /// </summary>
        private string[] _checkPoint;

        /// <summary>
        /// Builds the step table and the handler table and then starts polling. The handler table
        /// has to exist before startTutorial starts the timer, because each tick enumerates it.
        /// </summary>
        public void initialization()
        {
            if (_inited)
                return;

            _inited = true;

            _stepChecks = new Dictionary<string, bool>();
            _tutorialStepsData = new Dictionary<int, XmlNode>();

            // Each child of the "tutorial" node of Game.instance.gameXML is one step, so the game
            // XML must already be loaded when this runs.
            XmlNodeList steps = Game.instance.gameXML["tutorial"].ChildNodes;

            foreach (XmlNode step in steps)
            {
                // Dictionary.Add throws on a repeated key, so two XML steps with the same 'step'
                // value end initialization here.
                _tutorialStepsData.Add(step.attrAsInt("step"), step);
            }

            // Handlers are registered before startTutorial so the first timer tick already finds
            // all of them.
            createTutorialFunction();
            startTutorial();
        }

        /// <summary>
        /// Returns true only when the window exists, has a view with a game object, and any
        /// ShowPanelAnimation on it has stopped animating. Handlers use it so the mask is not
        /// placed on a panel that is still moving in.
        /// </summary>
        private bool isWindowReady(Type windowType)
        {
            bool ready = false;

            Engine.Window win = _uiManager.findWindow(windowType);
            // Each link of the chain is checked for null; a missing window, view or game object
            // leaves ready false.
            if (win != null && win.view != null && win.view.getGameObject() != null)
            {
                ShowPanelAnimation sp = win.view.getGameObject().GetComponent<ShowPanelAnimation>();
                if (sp != null)
                {
                    // With a ShowPanelAnimation present, readiness follows its IsAnimating flag:
                    // animating gives false, stopped gives true.
                    ready = !sp.IsAnimating;
                }
                else
                {
                    // A window without a ShowPanelAnimation counts as ready as soon as its game
                    // object exists.
                    ready = true;
                }
            }

            return ready;
        }

        /// <summary>
        /// Turns off the chief figure inside an open BuyItemWindow and returns that window, or null
        /// when none is open. Callers go on to isWindowReady, which is false for a missing window,
        /// before they cast its view.
        /// </summary>
        Window HideChiefInBuyWindow()
        {
            Engine.Window win = _uiManager.findWindow(typeof(BuyItemWindow));
            if (win != null)
            {
                BuyItemView view = (BuyItemView)win.view;
                // Deactivates only when active, so calling this on each tick while waiting for the
                // window changes nothing once the figure is hidden.
                if (view.chiefPerson.activeInHierarchy)
                {
                    view.chiefPerson.SetActive(false);
                }
            }
            return win;
        }

        /// <summary>
        /// Registers one handler per tutorial step id. Nearly every handler has the same shape:
        /// return unless checkStep(id) passes, wait for some kitchen, guest or window state, then
        /// call setStep with a StepData describing what to highlight and, in most cases, next. A
        /// handler that calls setStep without next leaves _step as it is, so later ticks hit
        /// setStep's early return until hide runs through a button handler setStep gave the
        /// overlay, or another handler moves _step.
        /// </summary>
        private void createTutorialFunction()
        {
            _tutorialFunctions = new Dictionary<int, Action<int>>();

            // Step 101: once guest place 1 is visible, shows a NoneClick step framed on that
            // guest's TutorMask with the multi-button, and freezes that guest. There is no next
            // here, so the player moves on by pressing the button, which calls hide.
            _tutorialFunctions.Add(101, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1].IsVisible)
                    {
                        setStep(id, new StepData(TutorialClickTypes.NoneClick, TGuest.placesMask[1].View.TutorMask, true));
                        TGuest.placesMask[1].pause(true);
                    }
                }
            });

            // Ids mapped to named methods use the same checkStep-then-condition shape; those
            // methods are defined after restart.
            _tutorialFunctions.Add(102, step102);
            _tutorialFunctions.Add(103, step103);
            // Step 104: waits until the last used device is busy, then calls
            // isDishBurnsOnTechnik(101, false) and shows a step without a target object, so
            // createMask gets no hole, while next moves on.
            _tutorialFunctions.Add(104, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.isDishBurnsOnTechnik(101, false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(105, step105);
            // Step 106: once the character holds item1, lets guest place 1 move again and asks for
            // an OnPointerUp on its TutorMask, which is the drop onto the guest. Reward auto-hide
            // is turned off here and turned back on in step 108.
            _tutorialFunctions.Add(106, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null)
                    {
                        TGuest.placesMask[1].pause(false);
                        TReward.autoHideEnable = false;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerUp, TGuest.placesMask[1].View.TutorMask));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(107, step107);
            // Step 108: finishes the first-level chain once kitchen gold is above zero, raising
            // OnChanged and restoring TReward.autoHideEnable.
            _tutorialFunctions.Add(108, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.gold > 0)
                    {
                        WindowModelHelper.safeCall(OnChanged, GameEventsManager.TUTORIAL_FIRST_LEVEL_DONE, "108");
                        TReward.autoHideEnable = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 201: needs openCount of at least 2, hides the chief in BuyItemWindow on every
            // tick, and once the window has stopped animating points at its buy button.
            _tutorialFunctions.Add(201, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount >= 2 && !isStepPassed("201"))
                    {
                        var win = HideChiefInBuyWindow();
                        if (isWindowReady(typeof(BuyItemWindow)))
                        {
                            // The '201' guard is added before setStep; with the isStepPassed test
                            // above it keeps this block from running again, where a second Add of
                            // the same key would throw.
                            _stepChecks.Add("201", true);

                            var view = (BuyItemView)win.view;

                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view._buyButton.gameObject));
                            next();
                        }
                    }
                }
            });
            // Step 202: moves on as soon as openCount is back to 1.
            _tutorialFunctions.Add(202, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 203: moves on once BuyItemWindow is no longer found.
            _tutorialFunctions.Add(203, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 204: when guest place 1 is visible, makes the first guest's recipe image ignore
            // raycasts and highlights guest place 1 with the multi-button. step205 turns
            // raycastTarget back on. There is no next here.
            _tutorialFunctions.Add(204, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible)
                    {
                        findTutorObject(TGuest.guestsNow[0].NeedResipies.transform).GetComponentInChildren<UnityEngine.UI.Image>().raycastTarget = false;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TGuest.placesMask[1].View.TutorMask, true));
                    }
                }
            });
            _tutorialFunctions.Add(205, step205);
            _tutorialFunctions.Add(206, (int id) =>
            {
                if (checkStep(id))
                {
                    // Step 206 runs only after step205 has set its '205' guard and before its own
                    // '206' guard exists, and only while at least one guest is present and the
                    // recipe container exists.
                    if (TKitchen.instance != null && TGuest.guestsNow.Count > 0 && TKitchen.instance.clip.recipePanel.ReceipesContainer != null && !isStepPassed("206") && isStepPassed("205"))
                    {
                        // Empties both hands of the character before pointing at the recipe panel.
                        TKitchen.instance.myPers.item1 = null;
                        TKitchen.instance.myPers.item2 = null;

                        GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer);
                        if (obj != null)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                            // The guard is added only when the tagged object was found; when
                            // findTutorObject returns null the whole test repeats on the next
                            // tick.
                            _stepChecks.Add("206", true);
                        }
                    }
                }
            });
            _tutorialFunctions.Add(207, step207);
            _tutorialFunctions.Add(208, step208);
            // Step 209: same pattern as step 104 but passes 20007 to isDishBurnsOnTechnik.
            _tutorialFunctions.Add(209, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.isDishBurnsOnTechnik(20007, false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(210, step210);
            // Step 211: waits for item1 to be picked up and then asks for a drop (OnPointerUp) on
            // guest place 1.
            _tutorialFunctions.Add(211, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerUp, TGuest.placesMask[1].View.TutorMask));
                        next();
                    }
                }
            });
            // Step 212: shows a step without target once the hand is empty, then waits there for
            // hide since there is no next.
            _tutorialFunctions.Add(212, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 == null)
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 301: the same buy-window pointer as step 201, guarded by '301'.
            _tutorialFunctions.Add(301, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount >= 2 && !isStepPassed("301"))
                    {
                        var win = HideChiefInBuyWindow();
                        if (isWindowReady(typeof(BuyItemWindow)))
                        {
                            _stepChecks.Add("301", true);

                            var view = (BuyItemView)win.view;

                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view._buyButton.gameObject));
                            next();
                        }
                    }
                }
            });
            // Steps 302 and 303 both wait only for openCount to return to 1 and then move on.
            _tutorialFunctions.Add(302, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(303, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(304, step304);
            // Step 305: highlights the tagged object in the recipe panel once the first guest's
            // recipeButtonState is 1; the '305' guard is set only after a target was found, so the
            // highlight is built once.
            _tutorialFunctions.Add(305, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.guestsNow != null && TGuest.guestsNow.Count > 0 && TGuest.guestsNow[0].recipeButtonState == 1 && TKitchen.instance.clip.recipePanel.ReceipesContainer != null && !isStepPassed("305"))
                    {
                        GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer);
                        if (obj != null)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                            _stepChecks.Add("305", true);
                        }
                    }
                }
            });
            _tutorialFunctions.Add(306, step306);
            _tutorialFunctions.Add(307, step307);
            _tutorialFunctions.Add(308, step308);
            // Step 309: once the device is busy, clears both pause flags; step304 earlier in this
            // range sets them.
            _tutorialFunctions.Add(309, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 401: buy-window pointer guarded by '401', built the same way as step 201.
            _tutorialFunctions.Add(401, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount >= 2 && !isStepPassed("401"))
                    {
                        var win = HideChiefInBuyWindow();
                        if (isWindowReady(typeof(BuyItemWindow)))
                        {
                            _stepChecks.Add("401", true);

                            var view = (BuyItemView)win.view;

                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view._buyButton.gameObject));
                            next();
                        }
                    }
                }
            });
            // Steps 402 and 403 wait for openCount to return to 1 and move on.
            _tutorialFunctions.Add(402, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(403, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 404: when guest place 1 has recipe state 1 and the recipe container has at
            // least one child, pauses kitchen and game and points at the tagged recipe object with
            // the multi-button. No next; step 409 later unpauses.
            _tutorialFunctions.Add(404, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1 && TKitchen.instance.clip.recipePanel.ReceipesContainer.childCount > 0)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;

                        GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer);
                        if (obj != null)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                        }
                    }
                }
            });
            _tutorialFunctions.Add(405, step405);
            _tutorialFunctions.Add(406, step406);
            _tutorialFunctions.Add(407, step407);
            _tutorialFunctions.Add(408, step408);
            // Step 409: unpauses kitchen and game once the character's item1 is empty.
            _tutorialFunctions.Add(409, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 == null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 501: guarded by '501'; with one window open, moves the character to (300, 440)
            // and shows a step without target.
            _tutorialFunctions.Add(501, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1 && !isStepPassed("501"))
                    {
                        TKitchen.instance.myPers.moveToDefaultPosition(new Vector2(300f, 440f));
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(502, step502);
            // Step 503: like step 404 but without pausing and without the childCount test.
            _tutorialFunctions.Add(503, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1)
                    {
                        GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer);
                        if (obj != null)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                        }
                    }
                }
            });
            _tutorialFunctions.Add(504, step504);
            _tutorialFunctions.Add(505, step505);
            _tutorialFunctions.Add(506, step506);
            // Step 507: once both hands are empty, sets TGuest.newGuestHP back to 0 (step504 set
            // it to 2) and unpauses.
            _tutorialFunctions.Add(507, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 == null && TKitchen.instance.myPers.item2 == null)
                    {
                        TGuest.newGuestHP = 0;

                        TKitchen.instance.paused = Game.instance.paused = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 601: shows a step without target when in the kitchen with one window open,
            // unless '601' is set.
            _tutorialFunctions.Add(601, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1 && !isStepPassed("601"))
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 602: pauses and, at the end of the frame, points at the tagged object under the
            // parent of the recipe container.
            _tutorialFunctions.Add(602, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        // The coroutine is started again on every tick while this step stays
                        // current and the condition holds; after the first callback has shown the
                        // step, later callbacks hit setStep's early return.
                        _coroutineProvider.StartCoroutine(delayedCall(() =>
                        {
                            GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer.parent);
                            if (obj != null)
                            {
                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                            }
                        }));
                    }
                }
            });
            _tutorialFunctions.Add(603, step603);
            _tutorialFunctions.Add(604, step604);
            // Step 605: once the last device is busy, un-pauses that device and moves on.
            _tutorialFunctions.Add(605, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.lastItemDev.pause(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(606, step606);
            _tutorialFunctions.Add(607, step607);
            // Step 608: unpauses kitchen and game after item1 has been emptied.
            _tutorialFunctions.Add(608, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 609: needs at least two guests both with recipeButtonState 0, TGuest.count of
            // at least 4, and item id 57 in either hand; it then pauses and points at the guest
            // chosen below. No next here; step 610 follows once _step reaches it.
            _tutorialFunctions.Add(609, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TGuest.guestsNow != null && TGuest.guestsNow.Count > 1 && TGuest.guestsNow[0].recipeButtonState == 0 && TGuest.guestsNow[1].recipeButtonState == 0 && TGuest.count >= 4)
                    {
                        if ((TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item1.itemId == 57) || (TKitchen.instance.myPers.item2 != null && TKitchen.instance.myPers.item2.itemId == 57))
                        {
                            TKitchen.instance.paused = Game.instance.paused = true;
                            // Picks guest 1 only when guest 0's first dish is not 57 and guest 1's
                            // is; e.g. dishes (12, 57) give 1, while (57, 57) or (12, 30) give 0.
                            _servedGuestIndex = (TGuest.guestsNow[0].getDishId[0] != 57 
                                && TGuest.guestsNow[1].getDishId[0] == 57) ? 1 : 0;
                            setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TGuest.guestsNow[_servedGuestIndex].clientClip.TutorMask, true));
                        }
                    }
                }
            });
            // Step 610: waits on the guest index chosen in step 609.
            _tutorialFunctions.Add(610, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.guestsNow != null && TGuest.guestsNow.Count > 0)
                    {
                        // Moves on when that guest has a reward, or when it has none but the
                        // kitchen is still paused while the overlay is hidden; either way both
                        // pause flags are cleared.
                        if (TGuest.guestsNow[_servedGuestIndex].reward != null || (TGuest.guestsNow[_servedGuestIndex].reward == null && TKitchen.instance.paused && !_tutorial.Visible))
                        {
                            TKitchen.instance.paused = Game.instance.paused = false;
                            setStep(id, new StepData());
                            next();
                        }
                    }
                }
            });
            // Step 701: guarded by '701'; sets the user's local count of item 204 to 1 and makes
            // sure the SItem store holds key "204" too.
            _tutorialFunctions.Add(701, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1 && !isStepPassed("701"))
                    {
                        Game.instance.user.items.find(204).count = 1;
                        var ss = new SItem();
                        JsonData vs = ss.getItems();
                        // The store entry is added with count 1 and saved only when the key is
                        // missing, so an existing stored count is left as it is.
                        if (!vs.hasOwnProperty(204.ToString()))
                        {
                            ss.addItem(204.ToString(), 1);
                            ss.save();
                        }
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(702, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _coroutineProvider.StartCoroutine(delayedCall(() =>
                        {
                            GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer.parent);
                            if (obj != null)
                            {
                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                            }
                        }));
                    }
                }
            });
            _tutorialFunctions.Add(703, step703);
            _tutorialFunctions.Add(704, step704);
            _tutorialFunctions.Add(705, step705);
            // Step 708: when both hands are empty, un-pauses the last device and moves on.
            _tutorialFunctions.Add(708, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null && TKitchen.instance.myPers.item2 == null)
                    {
                        TKitchen.instance.lastItemDev.pause(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(709, step709);
            _tutorialFunctions.Add(710, step710);
            // Step 711: calls hide instead of setStep, so the overlay is turned off and next runs
            // without any new mask being built.
            _tutorialFunctions.Add(711, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        hide();
                    }
                }
            });
            // Step 712 (location id 6): fires when any of guest places 0 to 3 has recipe state 1
            // and a reward, gold is still 0 and IngameBoosterPanel.oneTutorOnly is set; it pauses
            // and points at the booster panel's first tutor mask.
            _tutorialFunctions.Add(712, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.loc != null && TKitchen.instance.loc.id == 6 && TGuest.placesMask != null)
                    {
                        // Indexes 0 to 3 are read directly, so placesMask must have at least four
                        // slots whenever this runs on location 6.
                        if (((TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1 && TGuest.placesMask[1].reward != null) 
                            || (TGuest.placesMask[2] != null && TGuest.placesMask[2].getRecipeState == 1 && TGuest.placesMask[2].reward != null) 
                            || (TGuest.placesMask[3] != null && TGuest.placesMask[3].getRecipeState == 1 && TGuest.placesMask[3].reward != null) 
                            || (TGuest.placesMask[0] != null && TGuest.placesMask[0].getRecipeState == 1 && TGuest.placesMask[0].reward != null)))
                        {
                            if (TKitchen.instance.gold == 0 && IngameBoosterPanel.oneTutorOnly)
                            {
                                TKitchen.instance.paused = Game.instance.paused = true;
                                var panel = TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>();
                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, panel.firstTutorMask));
                                next();
                            }
                        }
                    }
                }
            });
            // Step 713: waits on location 6 until item 204 is unlocked, both pause flags are set
            // and BonusElementAnimationView.boosterId is 204, then unpauses.
            _tutorialFunctions.Add(713, (int id) =>
            {
                if (checkStep(id))
                {
                    // Unlock test: maxOpenLevelId + 1 must reach the 'level' attribute of item
                    // 204; e.g. maxOpenLevelId 5 passes for level 6 but not for level 7.
                    if (TKitchen.instance != null && (TKitchen.instance.loc != null && TKitchen.instance.loc.id == 6) && Game.instance.user.maxOpenLevelId + 1 >= Game.instance.user.items.find(204).xml.attrAsInt("level"))
                    {
                        if (Game.instance.paused && TKitchen.instance.paused)
                        {
                            if (Kitchen.BonusElementAnimationView.boosterId == 204)
                            {
                                TKitchen.instance.paused = Game.instance.paused = false;
                                setStep(id, new StepData());
                                next();
                            }
                        }
                    }
                }
            });
            // Step 714 (location 6, TItemDevice.instantCook off and instantCookShowTutorial on):
            // pauses, sets boosterId to 0 and points at the first booster mask.
            _tutorialFunctions.Add(714, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && (TKitchen.instance.loc != null && TKitchen.instance.loc.id == 6) && !TItemDevice.instantCook && TItemDevice.instantCookShowTutorial)
                    {
                        // When currentClient equals xmlClientCount the step fires only if some
                        // occupied place still has no reward; otherwise it fires at once.
                        if (TKitchen.instance.currentClient == TKitchen.instance.xmlClientCount)
                        {
                            foreach (TGuest g in TGuest.placesMask)
                            {
                                if (g != null && g.reward == null)
                                {
                                    TKitchen.instance.paused = Game.instance.paused = true;
                                    // Resetting boosterId to 0 means step 715 waits for boosterId
                                    // to become 204 after this point.
                                    Kitchen.BonusElementAnimationView.boosterId = 0;
                                    var panel = TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>();
                                    setStep(id, new StepData(TutorialClickTypes.OnPointerClick, panel.firstTutorMask));
                                    next();
                                    // break stops after the first place without a reward, so
                                    // setStep and next run once.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            TKitchen.instance.paused = Game.instance.paused = true;
                            Kitchen.BonusElementAnimationView.boosterId = 0;
                            var panel = TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>();
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, panel.firstTutorMask));
                            next();
                        }
                    }
                }
            });
            // Step 715: the same wait as step 713, for boosterId 204 on location 6, then unpauses.
            _tutorialFunctions.Add(715, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && (TKitchen.instance.loc != null && TKitchen.instance.loc.id == 6) && Game.instance.user.maxOpenLevelId + 1 >= Game.instance.user.items.find(204).xml.attrAsInt("level"))
                    {
                        if (Game.instance.paused && TKitchen.instance.paused)
                        {
                            if (Kitchen.BonusElementAnimationView.boosterId == 204)
                            {
                                TKitchen.instance.paused = Game.instance.paused = false;
                                setStep(id, new StepData());
                                next();
                            }
                        }
                    }
                }
            });
            // Step 901: with openCount 2 and StartLevelWindow settled, points at its play button
            // and moves on.
            _tutorialFunctions.Add(901, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && !isStepPassed("901") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buttonPlay.gameObject));
                        next();
                    }
                }
            });
            // Step 902: moves on once StartLevelWindow has closed.
            _tutorialFunctions.Add(902, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(StartLevelWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 903: moves on once in the kitchen with openCount 1.
            _tutorialFunctions.Add(903, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 904: when guest place 1 has recipe state 1, moves the character to (300, 440),
            // pauses, and points at the tagged object under the recipe container's parent; no
            // next.
            _tutorialFunctions.Add(904, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1)
                    {
                        TKitchen.instance.myPers.moveToDefaultPosition(new Vector2(300f, 440f));
                        TKitchen.instance.paused = Game.instance.paused = true;

                        GameObject obj = findTutorObject(TKitchen.instance.clip.recipePanel.ReceipesContainer.parent);
                        if (obj != null)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, obj, true));
                        }
                    }
                }
            });
            _tutorialFunctions.Add(905, step905);
            _tutorialFunctions.Add(906, step906);
            _tutorialFunctions.Add(907, step907);
            _tutorialFunctions.Add(908, step908);
            _tutorialFunctions.Add(909, step909);
            // Step 910: while item1 is empty, points at the tagged child of the frying-pan object
            // for a press.
            _tutorialFunctions.Add(910, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null)
                    {
                        if (TKitchen.instance.myPers.item1 == null)
                        {
                            GameObject obj = findTutorObject(TKitchen.instance.clip.items_getChild("fryingPan_101_fryingPan2_102_fryingPan_premium1_104_"));
                            setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj));
                            next();
                        }
                    }
                }
            });
            _tutorialFunctions.Add(911, step911);
            // Step 912: unpauses when item1 is empty.
            _tutorialFunctions.Add(912, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 918: outside the kitchen (TKitchen.instance is null), for user levels 9 to 13
            // with at least one completed task, the down panel present with a task available and
            // openCount 1, points at its task button.
            _tutorialFunctions.Add(918, (int id) =>
            {
                if (checkStep(id))
                {
                    if (Game.instance.user.level >= 9 && Game.instance.user.level < 14 && Game.instance.user.completeTask.Count > 0 
                        && TDownPanelView.instance != null && TDownPanelView.instance.isTaskAvailable
                        && TKitchen.instance == null && _uiManager.openCount == 1)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, TDownPanelView.instance.taskButton));
                        next();
                    }
                }
            });
            // Step 919: with openCount 2, at frame end hides the chief in the tasks popup and
            // highlights the completed task's reward icon with the multi-button; no next.
            _tutorialFunctions.Add(919, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2)
                    {
                        _coroutineProvider.StartCoroutine(delayedCall(() =>
                        {
                            if (isWindowReady(typeof(WinTasksPopupWindow)))
                            {
                                var view = (WinTasksPopupView)_uiManager.findWindow(typeof(WinTasksPopupWindow)).view;
                                view.chiefPerson.SetActive(false);

                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.completeTask.reward_icon, true));
                            }
                        }));
                    }
                }
            });
            // Step 920: points at the completed task's button once the tasks popup has settled.
            _tutorialFunctions.Add(920, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(WinTasksPopupWindow)))
                    {
                        var view = (WinTasksPopupView)_uiManager.findWindow(typeof(WinTasksPopupWindow)).view;

                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.completeTask.button));
                        next();
                    }
                }
            });
            // Step 921: shows a step without target once the popup's completeTask is null, and
            // waits for hide since there is no next.
            _tutorialFunctions.Add(921, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(WinTasksPopupWindow)))
                    {
                        var view = (WinTasksPopupView)_uiManager.findWindow(typeof(WinTasksPopupWindow)).view;
                        if (view.completeTask == null)
                        {
                            setStep(id, new StepData());
                        }
                    }
                }
            });
            // Step 922: moves on while openCount is 2 and the tasks popup is still present and
            // settled.
            _tutorialFunctions.Add(922, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(WinTasksPopupWindow)))
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 1001: start of a booster chain on StartLevelWindow, guarded by '1001'.
            _tutorialFunctions.Add(1001, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && !isStepPassed("1001") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var model = (StartLevelModel)_uiManager.findWindow(typeof(StartLevelWindow)).model;

                        // Energy is compared with the 'energy' attribute of the location XML held
                        // by StartLevelModel; with less energy the step keeps waiting on later
                        // ticks.
                        if (Game.instance.user.energy >= model.startKitchenData.location.location.xml.attrAsInt("energy"))
                        {
                            List<BoosterItemView> _boosters = ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).getBoosterItems;

                            BoosterItemView selectedItem = null;
                            foreach (BoosterItemView item in _boosters)
                            {
                                // Compares each booster's XML id as a string against slot 0 of
                                // this checkpoint entry, which holds the checkpoint name from
                                // startTutorial.
                                if (item.xmlData.attrAsString("id") == (string)_activeCheckPoint[id][0])
                                {
                                    selectedItem = item;
                                    break;
                                }
                            }

                            if (selectedItem != null)
                            {
                                // Stored so step 1002 can find the same booster after setStep has
                                // removed this checkpoint entry.
                                _selectTiemId = selectedItem.xmlData.attrAsInt("id");
                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, selectedItem.gameObject));
                                next();
                            }
                        }
                    }
                }
            });
            // Step 1002: waits until the booster chosen in step 1001 is checked, then points at
            // the play button.
            _tutorialFunctions.Add(1002, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(StartLevelWindow)))
                    {
                        List<BoosterItemView> _boosters = ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).getBoosterItems;

                        BoosterItemView selectedItem = null;

                        foreach (BoosterItemView item in _boosters)
                        {
                            if (item.xmlData.attrAsInt("id") == _selectTiemId)
                            {
                                selectedItem = item;
                                break;
                            }
                        }

                        if (selectedItem != null && selectedItem.isChecked)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).buttonPlay.gameObject));
                            next();
                        }
                    }
                }
            });
            // Step 1003: moves on once StartLevelWindow has closed.
            _tutorialFunctions.Add(1003, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(StartLevelWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 1004: pauses once guest place 1 has recipe state 1 with openCount 1, and shows
            // a step without target; no next.
            _tutorialFunctions.Add(1004, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && _uiManager.openCount == 1 && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 1005: opens BonusElementAnimationWindow with the XML of item 202 and moves on
            // right away.
            _tutorialFunctions.Add(1005, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        XmlNode node = Game.instance.gameXML.getItem(202);
                        // Unpausing happens in the window's close callback, not in this step, so
                        // kitchen and game stay paused until that window reports back.
                        _uiManager.showWindow(typeof(BonusElementAnimationWindow), -1, (Engine.Window sender, object res) =>
                        {
                            TKitchen.instance.paused = Game.instance.paused = false;
                        }).setData(new object[] { new XmlNode[] { node } });

                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 1102: guarded by '1102'; with enough energy for the location, points at play
            // and moves on.
            _tutorialFunctions.Add(1102, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && !isStepPassed("1102") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var model = (StartLevelModel)_uiManager.findWindow(typeof(StartLevelWindow)).model;

                        if (Game.instance.user.energy >= model.startKitchenData.location.location.xml.attrAsInt("energy"))
                        {
                            var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buttonPlay.gameObject));
                            next();
                            // Set after setStep, so the overlay that setStep just made visible is
                            // hidden again.
                            _tutorial.Visible = false;
                        }
                    }
                }
            });
            // Step 1103: pauses when the kitchen is not in trainingRecipe and shows a step without
            // target; no next.
            _tutorialFunctions.Add(1103, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && !TKitchen.instance.trainingRecipe)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 1104: unpauses and moves on as soon as the kitchen exists.
            _tutorialFunctions.Add(1104, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 1301: activates the recipes scroll and frames it with a NoneClick step; no
            // next.
            _tutorialFunctions.Add(1301, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && !isStepPassed("1301") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                        view.getRecipesScrollGameObject.SetActive(true);
                        setStep(id, new StepData(TutorialClickTypes.NoneClick, view.getRecipesScrollGameObject));
                    }
                }
            });
            // Step 1302: deactivates the recipes scroll again and points at the recipe item whose
            // XML id is 68.
            _tutorialFunctions.Add(1302, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                        view.getRecipesScrollGameObject.SetActive(false);
                        var RI = view.getRecipeItems;

                        foreach (Kitchen.RecipeItemView item in RI)
                        {
                            if (item.xmlData.attrAsInt("id") == 68)
                            {
                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, item.gameObject));
                                break;
                            }
                        }

                        // next runs even when no item with id 68 was found, in which case the
                        // chain moves on without a new mask.
                        next();
                    }
                }
            });
            // Step 1303: shows a step without target once in the kitchen; no next.
            _tutorialFunctions.Add(1303, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 1304: has no state condition, so as soon as it is current it shows a step
            // without target and moves on.
            _tutorialFunctions.Add(1304, (int id) =>
            {
                if (checkStep(id))
                {
                    setStep(id, new StepData());
                    next();
                }
            });
            // Step 1401: with enough energy, activates the premium scroll and points at it.
            _tutorialFunctions.Add(1401, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && !isStepPassed("1401") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var model = (StartLevelModel)_uiManager.findWindow(typeof(StartLevelWindow)).model;

                        if (Game.instance.user.energy >= model.startKitchenData.location.location.xml.attrAsInt("energy"))
                        {
                            var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                            view.getPremiumScrollGameObject.SetActive(true);
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.getPremiumScrollGameObject));
                            next();
                        }
                    }
                }
            });
            // Step 1402: points at play only when every premium item is selected, i.e. total count
            // equals selected count.
            _tutorialFunctions.Add(1402, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                        if (view.getPremiumItemsTotalCount == view.getPremiumItemsSelectedCount)
                        {

                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buttonPlay.gameObject));
                            next();
                        }
                    }
                }
            });
            // Step 1403: moves on once in the kitchen.
            _tutorialFunctions.Add(1403, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 1404: at user level 14 with money of at least 5 and UnlockEpisodeWindow
            // settled, hides its chief at frame end and points at the hire button.
            _tutorialFunctions.Add(1404, (int id) =>
            {
                if (checkStep(id))
                {
                    if (Game.instance.user.level == 14 && Game.instance.user.money >= 5 && _uiManager.openCount == 2 && isWindowReady(typeof(UnlockEpisodeWindow)))
                    {
                        _coroutineProvider.StartCoroutine(delayedCall(() =>
                        {
                            var view = (UnlockEpisodeView)_uiManager.findWindow(typeof(UnlockEpisodeWindow)).view;
                            view.chiefPerson.SetActive(false);

                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.hireBtn));
                            next();
                        }));
                    }
                }
            });
            // Step 1405: moves on once UnlockEpisodeWindow has closed.
            _tutorialFunctions.Add(1405, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(UnlockEpisodeWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 1601: booster chain start like step 1001, but also requires a positive count of
            // the time_x2 item and runs the booster search at frame end.
            _tutorialFunctions.Add(1601, (int id) =>
            {
                if (checkStep(id) && _uiManager.openCount == 2 && !isStepPassed("1601") && isWindowReady(typeof(StartLevelWindow)) && Game.instance.user.items.find(Convert.ToInt32(BusterItemType.time_x2)).count > 0)
                {
                    var model = (StartLevelModel)_uiManager.findWindow(typeof(StartLevelWindow)).model;

                    if (Game.instance.user.energy >= model.startKitchenData.location.location.xml.attrAsInt("energy"))
                    {
                        _coroutineProvider.StartCoroutine(delayedCall(() =>
                        {
                            List<BoosterItemView> _boosters = ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).getBoosterItems;

                            BoosterItemView selectedItem = null;
                            foreach (BoosterItemView item in _boosters)
                            {
                                // ContainsKey guards the lookup because by the time this
                                // end-of-frame callback runs, an earlier callback's setStep may
                                // already have removed this checkpoint.
                                if (_activeCheckPoint.ContainsKey(id) && item.xmlData.attrAsString("id") == (string)_activeCheckPoint[id][0])
                                {
                                    selectedItem = item;
                                    break;
                                }
                            }

                            if (selectedItem != null)
                            {
                                _selectTiemId = selectedItem.xmlData.attrAsInt("id");

                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, selectedItem.gameObject));
                                next();
                            }
                        }));
                    }
                }
            });
            // Step 1602: the same booster check as step 1002.
            _tutorialFunctions.Add(1602, (int id) =>
            {
                if (checkStep(id) && _uiManager.openCount == 2 && isWindowReady(typeof(StartLevelWindow)))
                {
                    List<BoosterItemView> _boosters = ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).getBoosterItems;

                    BoosterItemView selectedItem = null;

                    foreach (BoosterItemView item in _boosters)
                    {
                        if (item.xmlData.attrAsInt("id") == _selectTiemId)
                        {
                            selectedItem = item;
                            break;
                        }
                    }

                    if (selectedItem != null && selectedItem.isChecked)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).buttonPlay.gameObject));
                        next();
                    }
                }
            });
            // Step 1603: moves on once in the kitchen.
            _tutorialFunctions.Add(1603, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 2601: when item 203 is unlocked for maxOpenLevelId + 1 and owned, guest place 1
            // is visible, oneTutorOnly is set and openCount is 1, pauses, blocks checkpoints and
            // points at the third booster mask.
            _tutorialFunctions.Add(2601, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && Game.instance.user.maxOpenLevelId + 1 >= Game.instance.user.items.find(203).xml.attrAsInt("level") && Game.instance.user.items.find(203).count > 0 &&
                        TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible &&
                       IngameBoosterPanel.oneTutorOnly && _uiManager.openCount == 1 && !isStepPassed("2601"))
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        var panel = TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>();
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, panel.thirdTutorMask));
                        next();
                    }
                }
            });
            // Step 2602: waits for boosterId 203 while both pause flags remain set, then unpauses
            // and lifts the checkpoint block.
            _tutorialFunctions.Add(2602, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && Game.instance.user.maxOpenLevelId + 1 >= Game.instance.user.items.find(203).xml.attrAsInt("level"))
                    {
                        if (Game.instance.paused && TKitchen.instance.paused)
                        {
                            if (Kitchen.BonusElementAnimationView.boosterId == 203)
                            {
                                TKitchen.instance.paused = Game.instance.paused = false;
                                _blockOtherSteps = false;
                                setStep(id, new StepData());
                                next();
                            }
                        }
                    }
                }
            });
            // Step 2603: at frame end, highlights the first reward item of type Keys in
            // FinishLevelWindow. There is no next, and no mask is built when no such reward
            // exists.
            _tutorialFunctions.Add(2603, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2)
                    {
                        if (isWindowReady(typeof(FinishLevelWindow)))
                        {
                            _coroutineProvider.StartCoroutine(delayedCall(() =>
                            {
                                var reward = ((FinishLevelView)_uiManager.findWindow(typeof(FinishLevelWindow)).view).getRewardItems;
                                foreach (Kitchen.RewardItemView item in reward)
                                {
                                    if (item.rewardData.type == Kitchen.RewardData.RewardType.Keys)
                                    {
                                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, item.gameObject));
                                        break;
                                    }
                                }
                            }));
                        }
                    }
                }
            });
            // Step 2604: points at the close button of the settled FinishLevelWindow.
            _tutorialFunctions.Add(2604, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2)
                    {
                        if (isWindowReady(typeof(FinishLevelWindow)))
                        {
                            FinishLevelView view = ((FinishLevelView)_uiManager.findWindow(typeof(FinishLevelWindow)).view);
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.CloseBtn));
                            next();
                        }
                    }
                }
            });
            _tutorialFunctions.Add(2605, step2605);
            // Step 2606: points at the buy button of TStopBlockpostWindow once it has settled.
            _tutorialFunctions.Add(2606, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2)
                    {
                        if (isWindowReady(typeof(TStopBlockpostWindow)))
                        {
                            StopBlockpostView view = ((StopBlockpostView)_uiManager.findWindow(typeof(TStopBlockpostWindow)).view);
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buyButton));
                            next();
                        }
                    }
                }
            });
            // Step 2607: moves on once TStopBlockpostWindow is gone.
            _tutorialFunctions.Add(2607, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(TStopBlockpostWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 2701: guarded by '2701'; once guest place 1 is visible and no BuyItemWindow is
            // open, pauses and blocks checkpoints.
            _tutorialFunctions.Add(2701, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null
                        && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible
                        && !isStepPassed("2701"))
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 2702: points at the first guest's TutorMask; no next.
            _tutorialFunctions.Add(2702, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, TGuest.guestsNow[0].clientClip.TutorMask));
                    }
                }
            });
            // Step 2703: unpauses and lifts the checkpoint block.
            _tutorialFunctions.Add(2703, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 4001: same as step 2601 for item 205 and the second booster mask.
            _tutorialFunctions.Add(4001, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && Game.instance.user.maxOpenLevelId + 1 >= Game.instance.user.items.find(205).xml.attrAsInt("level") && Game.instance.user.items.find(205).count > 0 &&
                        TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible &&
                       IngameBoosterPanel.oneTutorOnly && _uiManager.openCount == 1 && !isStepPassed("4001"))
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        var panel = TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>();
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, panel.secondTutorMask));
                        next();
                    }
                }
            });
            // Step 4002: waits for boosterId 205, then unpauses and lifts the block.
            _tutorialFunctions.Add(4002, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && Game.instance.user.maxOpenLevelId + 1 >= Game.instance.user.items.find(205).xml.attrAsInt("level"))
                    {
                        if (Game.instance.paused && TKitchen.instance.paused)
                        {
                            if (Kitchen.BonusElementAnimationView.boosterId == 205)
                            {
                                TKitchen.instance.paused = Game.instance.paused = false;
                                _blockOtherSteps = false;
                                setStep(id, new StepData());
                                next();
                            }
                        }
                    }
                }
            });
            // Step 4901: booster chain start like step 1001 that also requires a positive count of
            // the time_add_100_ item.
            _tutorialFunctions.Add(4901, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && !isStepPassed("4901") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var model = (StartLevelModel)_uiManager.findWindow(typeof(StartLevelWindow)).model;

                        if (Game.instance.user.energy >= model.startKitchenData.location.location.xml.attrAsInt("energy") && Game.instance.user.items.find(Convert.ToInt32(BusterItemType.time_add_100_)).count > 0)
                        {
                            List<BoosterItemView> _boosters = ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).getBoosterItems;

                            BoosterItemView selectedItem = null;
                            foreach (BoosterItemView item in _boosters)
                            {
                                if (item.xmlData.attrAsString("id") == (string)_activeCheckPoint[id][0])
                                {
                                    selectedItem = item;
                                    break;
                                }
                            }

                            if (selectedItem != null)
                            {
                                _selectTiemId = selectedItem.xmlData.attrAsInt("id");
                                setStep(id, new StepData(TutorialClickTypes.OnPointerClick, selectedItem.gameObject));
                                next();
                            }
                        }
                    }
                }
            });
            // Step 4902: the same booster check as step 1002.
            _tutorialFunctions.Add(4902, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(StartLevelWindow)))
                    {
                        List<BoosterItemView> _boosters = ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).getBoosterItems;

                        BoosterItemView selectedItem = null;

                        foreach (BoosterItemView item in _boosters)
                        {
                            if (item.xmlData.attrAsInt("id") == _selectTiemId)
                            {
                                selectedItem = item;
                                break;
                            }
                        }

                        if (selectedItem != null && selectedItem.isChecked)
                        {
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, ((StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view).buttonPlay.gameObject));
                            next();
                        }
                    }
                }
            });
            // Step 4903: moves on once StartLevelWindow has closed.
            _tutorialFunctions.Add(4903, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(StartLevelWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 4904: guarded by '4904'; blocks checkpoints and moves on with a step without
            // target.
            _tutorialFunctions.Add(4904, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null && !isStepPassed("4904"))
                    {
                        _blockOtherSteps = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 4905: pauses, activates the time counter's clock clip and points at it; no
            // next.
            _tutorialFunctions.Add(4905, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null)
                    {
                        if (TTimeCounter.win != null)
                        {
                            TKitchen.instance.paused = Game.instance.paused = true;
                            TTimeCounter.win.clockClip.SetActive(true);
                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, TTimeCounter.win.clockClip));
                        }
                    }
                }
            });
            // Step 4906: unpauses and lifts the block.
            _tutorialFunctions.Add(4906, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TTimeCounter.win != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 7701: pauses kitchen and game but then calls pause(false) on the first guest,
            // so that guest is un-paused on its own.
            _tutorialFunctions.Add(7701, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null
                        && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible && !isStepPassed("7701"))
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        TGuest.guestsNow[0].pause(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 7702: freezes the first guest once its recipeButtonState is 0.
            _tutorialFunctions.Add(7702, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TGuest.guestsNow != null && TGuest.guestsNow.Count > 0 && TGuest.guestsNow[0].recipeButtonState == 0)
                    {
                        TGuest.guestsNow[0].pause(true);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(7703, step7703);
            // Step 7704: unpauses and lifts the block.
            _tutorialFunctions.Add(7704, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 10301: guarded by '10301'; blocks checkpoints when not in trainingRecipe and no
            // BuyItemWindow is open.
            _tutorialFunctions.Add(10301, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null
                        && _uiManager.findWindow(typeof(BuyItemWindow)) == null
                        && !TKitchen.instance.trainingRecipe
                        && !isStepPassed("10301"))
                    {
                        _blockOtherSteps = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(10302, step10302);
            // Step 10303: unpauses and lifts the block; step10302 set the pause.
            _tutorialFunctions.Add(10303, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 13201: guarded by '13201'; pauses and blocks checkpoints once guest place 1 is
            // visible.
            _tutorialFunctions.Add(13201, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null
                        && !TKitchen.instance.trainingRecipe
                        && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible && !isStepPassed("13201"))
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 13202: points at the first guest's tagged recipe object; no next.
            _tutorialFunctions.Add(13202, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, findTutorObject(TGuest.guestsNow[0].NeedResipies.transform)));
                    }
                }
            });
            // Step 13203: unpauses and lifts the block.
            _tutorialFunctions.Add(13203, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 21601: guarded by '21601'; blocks checkpoints once guest place 1 is visible
            // with openCount 1.
            _tutorialFunctions.Add(21601, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null
                        && _uiManager.openCount == 1
                        && !TKitchen.instance.trainingRecipe
                        && TGuest.placesMask != null
                        && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible && !isStepPassed("21601"))
                    {
                        _blockOtherSteps = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 21602: pauses and points at the first guest's recipe once its getRecipeState is
            // 1; no next.
            _tutorialFunctions.Add(21602, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.guestsNow != null && TGuest.guestsNow.Count > 0 && TGuest.guestsNow[0].getRecipeState == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, findTutorObject(TGuest.guestsNow[0].NeedResipies.transform)));
                    }
                }
            });
            _tutorialFunctions.Add(21603, step21603);
            // Step 21604: once the last device is busy, un-pauses it and moves on.
            _tutorialFunctions.Add(21604, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.lastItemDev.pause(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(21605, step21605);
            // Step 21606: while item1 is held, un-pauses the first guest and asks for a drop
            // (OnPointerUp) on guest place 1.
            _tutorialFunctions.Add(21606, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null && TGuest.guestsNow != null && TGuest.guestsNow.Count > 0 && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null)
                    {
                        TGuest.guestsNow[0].pause(false);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerUp, TGuest.placesMask[1].View.TutorMask));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(21607, step21607);
            // Steps 21608 and 21609 each show a step without target once in the kitchen and wait
            // for hide.
            _tutorialFunctions.Add(21608, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            _tutorialFunctions.Add(21609, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 21610: unpauses, lifts the block and deactivates the reward chest clip of guest
            // place 1.
            _tutorialFunctions.Add(21610, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        TGuest.placesMask[1].rewardChest.movieClip.gameObject.SetActive(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 30201: guarded by '30201'; blocks checkpoints and moves the character to (0,
            // 0).
            _tutorialFunctions.Add(30201, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null
                        && _uiManager.openCount == 1
                        && !TKitchen.instance.trainingRecipe
                        && TGuest.placesMask != null
                        && !isStepPassed("30201"))
                    {
                        _blockOtherSteps = true;
                        TKitchen.instance.myPers.moveToDefaultPosition(new Vector2(0f, 0f));
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(30202, step30202);
            _tutorialFunctions.Add(30203, step30203);
            // Step 30204: with both hands full, points at the tagged part of the mixer.
            _tutorialFunctions.Add(30204, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null
                        && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                    {
                        GameObject obj = findTutorObject(TKitchen.instance.clip.items_getChild("mixer_112_mixer2_124_mixer3_10040_").transform);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(30205, step30205);
            // Step 30206: while item1 is held, clears item2 and points at the mixer again.
            _tutorialFunctions.Add(30206, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                    {
                        TKitchen.instance.myPers.item2 = null;
                        GameObject obj = findTutorObject(TKitchen.instance.clip.items_getChild("mixer_112_mixer2_124_mixer3_10040_").transform);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(30207, step30207);
            // Step 30208: points at the tagged part of the baking board while item1 is held.
            _tutorialFunctions.Add(30208, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null
                        && TKitchen.instance.myPers.item1 != null)
                    {
                        GameObject obj = findTutorObject(TKitchen.instance.clip.items_getChild("bakingBoard_10065_bakingBoard2_10066_bakingBoard3_10067_").transform);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(30209, step30209);
            _tutorialFunctions.Add(30210, step30210);
            // Step 30211: points at the baking board once both hands are full.
            _tutorialFunctions.Add(30211, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null
                        && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                    {
                        GameObject obj = findTutorObject(TKitchen.instance.clip.items_getChild("bakingBoard_10065_bakingBoard2_10066_bakingBoard3_10067_").transform);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(30212, step30212);
            // Step 30213: once CookiesShapePopup is not ready (gone or still animating), starts
            // cooking on device 10065 and shows a step without target; no next.
            _tutorialFunctions.Add(30213, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1 && !isWindowReady(typeof(CookiesShapePopup)))
                    {
                        TKitchen.instance.cookDishOnTechnik(10065);
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 30214: under the same popup test, unpauses, lifts the block and moves on.
            _tutorialFunctions.Add(30214, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.openCount == 1 && !isWindowReady(typeof(CookiesShapePopup)))
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 30401: guarded by '30401'; blocks checkpoints and turns the overlay's
            // maskRaycast off, which step30403 turns back on.
            _tutorialFunctions.Add(30401, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null
                        && TGuest.placesMask != null
                        && _uiManager.findWindow(typeof(BuyItemWindow)) == null
                        && !TKitchen.instance.trainingRecipe
                        && !isStepPassed("30401"))
                    {
                        _blockOtherSteps = true;
                        _tutorial.tutorialView.maskRaycast = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 30402: pauses and points at the first guest's recipe with the multi-button once
            // its getRecipeState is 1; no next.
            _tutorialFunctions.Add(30402, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null && TGuest.placesMask != null
                        && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible && TGuest.guestsNow[0].getRecipeState == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, findTutorObject(TGuest.guestsNow[0].NeedResipies.transform), true));
                    }
                }
            });
            _tutorialFunctions.Add(30403, step30403);
            _tutorialFunctions.Add(30404, step30404);
            // Step 30405: with both hands full, points at the pot and sets
            // cookingFactorFromTutorial to 1000, where other steps use 2000.
            _tutorialFunctions.Add(30405, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null
                        && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                    {
                        GameObject obj = findTutorObject(TKitchen.instance.clip.items_getChild("pot_109_pot_premium1_110_pot2_111_pot_premium2_10045_").transform);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj));
                        TKitchen.instance.cookingFactorFromTutorial = 1000;
                        next();
                    }
                }
            });
            // Step 30406: once the device is busy, calls isDishBurnsOnTechnik(109, false),
            // un-pauses the device and moves on.
            _tutorialFunctions.Add(30406, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.lastItemDev != null && TKitchen.instance.lastItemDev.busy)
                    {
                        TKitchen.instance.isDishBurnsOnTechnik(109, false);
                        TKitchen.instance.lastItemDev.pause(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(30407, step30407);
            // Step 30408: asks for a drop on guest place 1 while item1 is held.
            _tutorialFunctions.Add(30408, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerUp, TGuest.placesMask[1].View.TutorMask));
                        next();
                    }
                }
            });
            // Step 30409: shows a step without target once the hand is empty; no next.
            _tutorialFunctions.Add(30409, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null)
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 30410: unpauses and lifts the block.
            _tutorialFunctions.Add(30410, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 44901: guarded by '44901'; pauses, blocks checkpoints, turns maskRaycast off
            // and un-pauses the first guest.
            _tutorialFunctions.Add(44901, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TGuest.placesMask != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible
                        && !TKitchen.instance.trainingRecipe
                        && !isStepPassed("44901"))
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        _tutorial.tutorialView.maskRaycast = false;
                        TGuest.guestsNow[0].pause(false);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 44902: points at the first guest's TutorMask with the multi-button; no next.
            _tutorialFunctions.Add(44902, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, TGuest.guestsNow[0].clientClip.TutorMask, true));
                    }
                }
            });
            // Step 44903: unpauses, lifts the block and turns maskRaycast back on.
            _tutorialFunctions.Add(44903, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        _tutorial.tutorialView.maskRaycast = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(50901, step50901);
            _tutorialFunctions.Add(50902, step50902);
            _tutorialFunctions.Add(50903, step50903);
            // Step 50904: unpauses and lifts the block that step50901 set.
            _tutorialFunctions.Add(50904, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 2: with openCount 2, user level below 14 and energy of at least 10, shows a
            // step without target once FailLevelWindow has settled.
            _tutorialFunctions.Add(2, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && Game.instance.user.level < 14 && Game.instance.user.energy >= 10)
                    {
                        if (isWindowReady(typeof(FailLevelWindow)))
                        {
                            setStep(id, new StepData());
                            next();
                        }
                    }
                }
            });
            // Step 3: points at the fail window's replay button.
            _tutorialFunctions.Add(3, (int id) =>
            {
                if (checkStep(id))
                {
                    if (isWindowReady(typeof(FailLevelWindow)))
                    {
                        var view = (FailLevelView)_uiManager.findWindow(typeof(FailLevelWindow)).view;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buttonReplay.gameObject));
                        next();
                    }
                }
            });
            // Step 4: moves on once FailLevelWindow has closed.
            _tutorialFunctions.Add(4, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(FailLevelWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 5: activates the premium scroll of StartLevelWindow and points at it.
            _tutorialFunctions.Add(5, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount == 2 && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                        view.getPremiumScrollGameObject.SetActive(true);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.getPremiumScrollGameObject));
                        next();
                    }
                }
            });
            // Step 6: points at play once every premium item is selected.
            _tutorialFunctions.Add(6, (int id) =>
            {
                if (checkStep(id))
                {
                    if (isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;
                        if (view.getPremiumItemsTotalCount == view.getPremiumItemsSelectedCount)
                        {

                            setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buttonPlay.gameObject));
                            next();
                        }
                    }
                }
            });
            // Step 7: moves on once in the kitchen.
            _tutorialFunctions.Add(7, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 11: a second replay chain; it needs tutorialState "f" to hold a non-array
            // value, which is how setStep marks a label whose hideTutorial step was reached.
            _tutorialFunctions.Add(11, (int id) =>
            {
                if (checkStep(id))
                {
                    if (Game.instance.user.tutorialState.hasOwnProperty("f") && !Game.instance.user.tutorialState["f"].IsArray && _uiManager.openCount == 2 && Game.instance.user.level < 14 && Game.instance.user.energy >= 10 && !isStepPassed("11"))
                    {
                        if (isWindowReady(typeof(FailLevelWindow)))
                        {
                            setStep(id, new StepData());
                            next();
                        }
                    }
                }
            });
            // Step 12: points at the replay button, as step 3 does.
            _tutorialFunctions.Add(12, (int id) =>
            {
                if (checkStep(id))
                {
                    if (isWindowReady(typeof(FailLevelWindow)))
                    {
                        var view = (FailLevelView)_uiManager.findWindow(typeof(FailLevelWindow)).view;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.buttonReplay.gameObject));
                        next();
                    }
                }
            });
            // Step 13: moves on once FailLevelWindow has closed.
            _tutorialFunctions.Add(13, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.findWindow(typeof(FailLevelWindow)) == null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(21, step21);
            // Step 22: waits for the hand recorded by step21 to be emptied, then unpauses.
            _tutorialFunctions.Add(22, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        // E.g. with _burnTutorialIsFist true the step waits for item1 to be null;
                        // with it false, for item2.
                        if ((_burnTutorialIsFist && TKitchen.instance.myPers.item1 == null) || (!_burnTutorialIsFist && TKitchen.instance.myPers.item2 == null))
                        {
                            TKitchen.instance.paused = Game.instance.paused = false;
                            setStep(id, new StepData());
                            next();
                        }
                    }
                }
            });
            // Step 31: shows a step without target once the shop instance exists and openCount is
            // at least 1; no next.
            _tutorialFunctions.Add(31, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount >= 1 && shop.TNewShop.instance != null && !isStepPassed("31"))
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 32: moves on while the shop instance exists.
            _tutorialFunctions.Add(32, (int id) =>
            {
                if (checkStep(id))
                {
                    if (shop.TNewShop.instance != null && _uiManager.openCount >= 1)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 41: shows a step without target when StartLevelWindow is for a bonus level; no
            // next.
            _tutorialFunctions.Add(41, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount > 1 && !isStepPassed("41") && isWindowReady(typeof(StartLevelWindow)))
                    {
                        var view = (StartLevelView)_uiManager.findWindow(typeof(StartLevelWindow)).view;

                        if (view.isBonusLevel)
                        {
                            setStep(id, new StepData());
                        }
                    }
                }
            });
            // Step 42: moves on while StartLevelWindow is open.
            _tutorialFunctions.Add(42, (int id) =>
            {
                if (checkStep(id))
                {
                    if (_uiManager.openCount > 1 && _uiManager.findWindow(typeof(StartLevelWindow)) != null)
                    {
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(51, step51);
            _tutorialFunctions.Add(52, step52);
            // Step 53: runs only while maskRaycast is off (step51 turned it off); restores it,
            // lifts TItemDevice.oneCupOnly and freezes the first guest.
            _tutorialFunctions.Add(53, (int id) =>
            {
                if (checkStep(id))
                {
                    if ( TKitchen.instance != null && !_tutorial.tutorialView.maskRaycast && TGuest.guestsNow != null && TGuest.guestsNow.Count > 0)
                    {
                        _tutorial.tutorialView.maskRaycast = true;
                        TItemDevice.oneCupOnly = false;
                        TGuest.guestsNow[0].pause(true);
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(54, step54);
            // Step 55: while item1 is held, un-pauses the first guest and asks for a drop on guest
            // place 1.
            _tutorialFunctions.Add(55, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null && TGuest.guestsNow != null && TGuest.guestsNow.Count > 0)
                    {
                        TGuest.guestsNow[0].pause(false);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerUp, TGuest.placesMask[1].View.TutorMask));
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(56, step56);
            // Step 57: shows a step without target once the coffeemaker is busy; no next.
            _tutorialFunctions.Add(57, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.techIsBusy(BusterItemType.coffeemaker))
                    {
                        setStep(id, new StepData());
                    }
                }
            });
            // Step 58: under the same busy test, unpauses and lifts the block.
            _tutorialFunctions.Add(58, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TKitchen.instance.techIsBusy(BusterItemType.coffeemaker))
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            _tutorialFunctions.Add(61, step61);
            _tutorialFunctions.Add(62, step62);
            // Step 63: restores maskRaycast, unpauses and lifts the block set in step61.
            _tutorialFunctions.Add(63, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        _tutorial.tutorialView.maskRaycast = true;
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 71: when the time icon is active with openCount 1, pauses and blocks
            // checkpoints.
            _tutorialFunctions.Add(71, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TTimeCounter.win != null && TTimeCounter.win.timeIcon.activeSelf && _uiManager.openCount == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        _blockOtherSteps = true;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
            // Step 72: activates the clock clip and asks for a press on it; no next.
            _tutorialFunctions.Add(72, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null && TTimeCounter.win != null && TTimeCounter.win.timeIcon.activeSelf && _uiManager.openCount == 1)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;

                        TTimeCounter.win.clockClip.SetActive(true);
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TTimeCounter.win.clockClip));
                    }
                }
            });
            // Step 73: unpauses and lifts the block.
            _tutorialFunctions.Add(73, (int id) =>
            {
                if (checkStep(id))
                {
                    if (TKitchen.instance != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = false;
                        _blockOtherSteps = false;
                        setStep(id, new StepData());
                        next();
                    }
                }
            });
        }

        /// <summary>
        /// Resumes after WaitForEndOfFrame, i.e. once the current frame has been rendered, and then
        /// runs the callback; the handlers that use it read window views at that point.
        /// </summary>
        private IEnumerator delayedCall(System.Action callbackAction)
        {
            yield return new WaitForEndOfFrame();
            callbackAction();
        }

        /// <summary>
        /// Decides whether a handler may act on this tick: either its id is an open checkpoint that
        /// may start now, or its id is the step the tutorial is waiting for.
        /// </summary>
        private bool checkStep(int step)
        {
            // Checkpoint route: an id still in _activeCheckPoint may start no matter what _step
            // is, but only while no chain has set _blockOtherSteps and
            // Game.instance.getCommandCount is 0.
            if (_activeCheckPoint.ContainsKey(step) && !_blockOtherSteps && Game.instance.getCommandCount == 0)
            {
                // needLevel -1 means any level. Otherwise the level from currentLevel must equal
                // needLevel, and needLevel must also be the user's level or maxOpenLevelId; e.g.
                // needLevel 5 with StartLevelWindow on level 5 and maxOpenLevelId 5 passes, while
                // the kitchen on location 4 fails.
                return ((int)_activeCheckPoint[step][1] == -1 ? true : ((int)_activeCheckPoint[step][1] == currentLevel && ((int)_activeCheckPoint[step][1] == Game.instance.user.level || (int)_activeCheckPoint[step][1] == Game.instance.user.maxOpenLevelId)));
            }
            // Reached for ids that are not open checkpoints, or while checkpoints are blocked or
            // commands are pending; then only the awaited step counts.
            return _step == step;
        }

        /// <summary>
        /// Level the player is looking at: StartLevelWindow's model level, else
        /// FinishLevelWindow's, else the kitchen's location id, else -1.
        /// </summary>
        private int currentLevel
        {
            get
            {
                int Level = 0;

                var win = _uiManager.findWindow(typeof(StartLevelWindow));
                if (win != null)
                {
                    var model = (StartLevelModel)win.model;
                    Level = model.level;
                }
                else
                {
                    Level = -1;
                }

                // A StartLevelModel level of -1 also falls through to the next source, the same as
                // no window.
                if (Level == -1)
                {
                    var win2 = _uiManager.findWindow(typeof(FinishLevelWindow));
                    if (win2 != null)
                    {
                        var model = (FinishLevelModel)win2.model;
                        Level = model.level;
                    }
                    else
                    {
                        Level = -1;
                    }
                }

                if (Level == -1)
                {
                    if (TKitchen.instance != null)
                    {
                        Level = TKitchen.instance.loc.id;
                    }
                    else
                    {
                        Level = -1;
                    }
                }

                return Level;
            }
        }

        /// <summary>
        /// Shows the given step: makes it current, records it in the user's tutorialState, reports
        /// it to the server and statistics, and asks the overlay to build the mask described by
        /// stepData. Handlers call it on every tick while their condition holds; all calls after
        /// the first return at the _currentStep check.
        /// </summary>
        private void setStep(int step, StepData stepData)
        {
            // Any non-negative id becomes the awaited step, which is what lets a checkpoint
            // handler start its chain while _step points elsewhere.
            if (step >= 0)
            {
                _step = step;
            }

            if (_currentStep == _step)
                return;

            // Remembered before any work so that the same step is never set up twice in a row.
            _currentStep = _step;

            // Throws if the XML has no node for this step id.
            _stepXML = _tutorialStepsData[step];
            _log.log($"STEP = {step}");

            // First time a checkpoint's step is shown: makes sure its name has an array in
            // tutorialState and removes it from _activeCheckPoint so checkStep no longer lets it
            // start out of turn.
            if (_activeCheckPoint.ContainsKey(_step))
            {
                string _checkPointName = _activeCheckPoint[_step][0].ToString();
                if (!Game.instance.user.tutorialState.hasOwnProperty(_checkPointName))
                {
                    JsonData checkpointJson = new JsonData();
                    checkpointJson.SetJsonType(JsonType.Array);
                    // An empty array root is switched to an object before a named key is stored in
                    // it.
                    if (Game.instance.user.tutorialState.IsArray && Game.instance.user.tutorialState.Count == 0)
                    {
                        Game.instance.user.tutorialState.SetJsonType(JsonType.Object);
                    }
                    Game.instance.user.tutorialState[_checkPointName] = checkpointJson;
                }
                // After removal, later checks for this id fall back to _step == id.
                _activeCheckPoint.Remove(_step);
            }


            // A standby step records progress and then ends the overlay without building a mask.
            bool standBy = Convert.ToBoolean(utils.XmlDataAdapter.attrAsInt(_stepXML, "standby"));

            var steps = utils.XmlDataAdapter.attrAsString(_stepXML, "label");

            // проверяем нигде ли ещё записан этот шаг
            bool suitable = true;
            // tutorialState[label] is read and scanned as an array of recorded step ids.
            JsonData stepsData = Game.instance.user.tutorialState[steps];
            for (int i = 0; i < stepsData.Count; i++)
            {
                int id = int.Parse(stepsData[i].ToString());
                if (id == _step)
                {
                    suitable = false;
                }
            }

            JsonData infoData = new JsonData();

            // A step id is appended and reported only once per label, so a chain that is reached
            // again does not add duplicates.
            if (suitable)
            {
                Game.instance.user.tutorialState[steps].Add(_step);

                infoData[steps] = _step;

                bool hideTutorial = Convert.ToBoolean(utils.XmlDataAdapter.attrAsInt(_stepXML, "hideTutorial"));
                if (!hideTutorial)
                {
                    // The server update is skipped here for hideTutorial steps because the branch
                    // below sends its own update.
                    _serverFacade.tutorialUpdate(null, null, infoData.ToJson());
                }

                Game.instance.addStatistics("tutorial", new Dictionary<string, object> { { "step", _step } }, true);

                // Step 0 is left out of the analytics tutorial call.
                if (_step != 0) DevToDev.Analytics.Tutorial(_step);
            }

            // free clears every _stepChecks guard and hides the overlay before returning.
            if (standBy)
            {
                free();
                return;
            }

            // hideTutorial: replaces the label's step array with 1, which startTutorial treats as
            // a finished checkpoint, sends that to the server and hides the overlay; the code
            // below still hands the mask to the overlay.
            bool checkForHide = Convert.ToBoolean(utils.XmlDataAdapter.attrAsInt(_stepXML, "hideTutorial"));
            if (checkForHide)
            {
                Game.instance.user.tutorialState[utils.XmlDataAdapter.attrAsString(_stepXML, "label")] = 1;
                infoData[utils.XmlDataAdapter.attrAsString(_stepXML, "label")] = 1;
                _serverFacade.tutorialUpdate(null, null, infoData.ToJson());
                free();
            }
            else
            {
                // Otherwise the overlay is shown, with its sound panel only below user level 8.
                _tutorial.Visible = true;
                _tutorial.showSoundPanel(Game.instance.user.level < 8);
            }

            Vector2? addPos = null;

            // chiefShift must hold at least two comma-separated numbers; they become the x and y
            // offset passed to createMask.
            String[] forShiftString = utils.XmlDataAdapter.attrAsString(_stepXML, "chiefShift").Split(',');
            int _holeWidth = 0;
            int _holeHeight = 0;

            // Without a target object, addPos stays null and the hole size stays 0 by 0, so
            // createMask also gets radius 0 and no arrow position.
            if (stepData.aPic != null)
            {
                var item_rect = stepData.aPic.GetComponent<RectTransform>();

                // A rect pivoted on its left edge has its position on that edge, so the hole
                // centre is moved right by half its width.
                if (item_rect.pivot.x == 0)
                {
                    Vector3[] corners = new Vector3[4];
                    item_rect.GetWorldCorners(corners);
                    Vector3 bottomLeft = corners[0];
                    Vector3 topRight = corners[3];
                    // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
                    // index 3 is the bottom-right corner and its distance from index 0 is the
                    // world width; e.g. position.x 100 with width 80 gives 140.
                    float width = item_rect.position.x + Vector2.Distance(bottomLeft, topRight) / 2;
                    addPos = new Vector2(width, item_rect.position.y);
                }
                else
                    addPos = (Vector2)item_rect.position;

                // Hole size is the absolute sizeDelta plus addSize minus removeSize; e.g.
                // sizeDelta (120, 60) with addSize (-40, -40) gives 80 by 20.
                _holeWidth = (int)(Mathf.Abs(item_rect.sizeDelta.x) + (stepData.addSize.x - stepData.removeSize.x));
                _holeHeight = (int)(Mathf.Abs(item_rect.sizeDelta.y) + (stepData.addSize.y - stepData.removeSize.y));
            }

            // Text comes from key TUTORIAL_<step> and is empty when missing; button text is null
            // when its key is missing.
            String text = _localization.containsString("TUTORIAL_" + utils.XmlDataAdapter.attrAsInt(_stepXML, "step")) ? _localization["TUTORIAL_" + utils.XmlDataAdapter.attrAsInt(_stepXML, "step")] : string.Empty;
            String buttonText = _localization.containsString(utils.XmlDataAdapter.attrAsString(_stepXML, "buttonText")) ? _localization[utils.XmlDataAdapter.attrAsString(_stepXML, "buttonText")] : null;

            System.Action handler = null;
            // A non-zero 'next' attribute gives the overlay hide as its continue handler, which is
            // how steps whose handler has no next() still advance.
            if (utils.XmlDataAdapter.attrAsInt(_stepXML, "next") != 0)
            {
                handler = hide;
            }

            // Hole radius and arrow position are passed only when there is a target object;
            // otherwise 0 and an empty string.
            _tutorial.createMask(stepData.clickType, addPos != null ? utils.XmlDataAdapter.attrAsInt(_stepXML, "holeRadius") : 0, addPos,
                addPos != null ? utils.XmlDataAdapter.attrAsString(_stepXML, "arrowPosition") : string.Empty,
                text, new Vector2(float.Parse(forShiftString[0]), float.Parse(forShiftString[1])),
                handler, buttonText, _holeWidth, _holeHeight, stepData.isCircleMask, stepData.addPos);

            // multiButton installs hide as the multiple-button handler; otherwise null is passed
            // in its place.
            if (stepData.multiButton)
            {
                _tutorial.SetMultipleButton(hide);
            }
            else
            {
                _tutorial.SetMultipleButton(null);
            }
        }

        /// <summary>
        /// Depth-first search for the first child tagged "TutorObject". The loop returns from the
        /// first child that has children of its own, whatever that subtree yields, so siblings
        /// after it are not searched; null means nothing was found.
        /// </summary>
        private GameObject findTutorObject(Transform target, float initFrameTime = 0f)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                var childObj = target.GetChild(i);
                if (childObj.gameObject.CompareTag("TutorObject"))
                {
                    var obj = childObj.GetComponent<TutorObjectHelper>();
                    if (obj != null)
                    {
                        // A TutorObjectHelper is initialised with initFrameTime, and its object is
                        // returned only when IsReady is true, otherwise null; callers that test
                        // for null then retry on a later tick.
                        obj.Init(initFrameTime);
                        return obj.IsReady ? obj.gameObject : null;
                    }

                    return childObj.gameObject;
                }
                if (childObj.childCount > 0)
                {
                    return findTutorObject(childObj);
                }
            }
            return null;
        }

        /// <summary>
        /// True only when the guard key exists and holds true.
        /// </summary>
        private bool isStepPassed(string step)
        {
            return _stepChecks.ContainsKey(step) && _stepChecks[step];
        }

        /// <summary>
        /// Clears every one-shot guard and hides the overlay; used by standby and hideTutorial
        /// steps and by timerTic once _step is past 999999.
        /// </summary>
        private void free()
        {
            _stepChecks.Clear();
            _tutorial.Visible = false;
        }

        /// <summary>
        /// Moves _step to the current step XML's 'to' value when positive, else one higher; e.g.
        /// step 103 without 'to' becomes 104, with to="200" it becomes 200.
        /// </summary>
        private void next(object e = null)
        {
            if (utils.XmlDataAdapter.attrAsInt(_stepXML, "to") > 0)
            {
                _step = utils.XmlDataAdapter.attrAsInt(_stepXML, "to");
            }
            else
            {
                _step++;
            }
        }

        /// <summary>
        /// Builds the open-checkpoint table from the user's tutorialState and starts polling, or
        /// returns without a timer when every checkpoint is finished.
        /// </summary>
        private void startTutorial()
        {
            _checkPoint = utils.XmlDataAdapter.attrAsString(Game.instance.gameXML["tutorial"], "checkPoint").Split(',');

            _activeCheckPoint = new Dictionary<int, object[]>();

            _step = -1;

            for (int i = 0; i < _checkPoint.Length; i++)
            {
                string _cp = _checkPoint[i];
                // A checkpoint is open when tutorialState has no key for it or still holds an
                // array of passed steps; a non-array value, set to 1 by a hideTutorial step, means
                // finished.
                if (!Game.instance.user.tutorialState.hasOwnProperty(_cp) || (Game.instance.user.tutorialState.hasOwnProperty(_cp) && Game.instance.user.tutorialState[_cp].IsArray))
                {
                    XmlNode _cpnode = utils.XmlDataAdapter.findChild(Game.instance.gameXML["tutorial"], x => utils.XmlDataAdapter.attrAsString(x, "checkPoint") == _cp);

                    // _step starts at the first open checkpoint in attribute order.
                    if (_step == -1)
                        _step = utils.XmlDataAdapter.attrAsInt(_cpnode, "step");

                    // Keyed by the step of the XML node whose 'checkPoint' attribute equals the
                    // name; needLevel defaults to -1 when the node has none.
                    _activeCheckPoint[utils.XmlDataAdapter.attrAsInt(_cpnode, "step")] = new object[] {
                        _cp,
                        utils.XmlDataAdapter.hasOwnProperty(_cpnode, "needLevel") ? utils.XmlDataAdapter.attrAsInt(_cpnode, "needLevel") : -1
                    };
                }
            }

            // No open checkpoint: no timer is created and the overlay is not initialised.
            if (_step == -1) return;

            // -1 differs from any step id, so the first setStep is never cut short by the
            // _currentStep check.
            _currentStep = -1;
            // Timer created with arguments 100 and 0; each tick runs timerTic.
            _timer = _timerManager.createTimer(100, 0);
            _timer.onTimer += timerTic;
            _timer.start();

            // The overlay is attached under the UI view's transform.
            _tutorial.initialization(_uiview.transform);
        }

        /// <summary>
        /// Calls every handler with its own id. Because next changes _step at once, a handler
        /// enumerated later in the same tick whose id equals the new _step may act in that same
        /// tick.
        /// </summary>
        private void timerTic(TimerEvent type)
        {
            foreach (KeyValuePair<int, Action<int>> pair in _tutorialFunctions)
            {
                pair.Value(pair.Key);
            }

            // Once _step is above 999999, each tick clears the guards and hides the overlay.
            if (_step > 999999)
                free();
        }

        /// <summary>
        /// Continue handler given to the overlay: hides it and moves _step on through next.
        /// </summary>
        private void hide()
        {
            _tutorial.Visible = false;
            next();
        }

        /// <summary>
        /// Detaches timerTic and stops the timer; with a null timer it does nothing.
        /// </summary>
        public void stop()
        {
            if (_timer != null)
            {
                _timer.onTimer -= timerTic;
                _timer.stop();
            }
        }

        /// <summary>
        /// Removing before adding keeps timerTic from being subscribed twice when restart is called
        /// without a prior stop.
        /// </summary>
        public void restart()
        {
            if (_timer != null)
            {
                _timer.onTimer -= timerTic;
                _timer.onTimer += timerTic;
                _timer.start();
            }
        }

        /// <summary>
        /// Step 102: once guest place 1 is visible, points at kitchen child "item1" for a press
        /// with a circle mask shrunk by 40 on each axis.
        /// </summary>
        void step102(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1].IsVisible)
                {
                    Transform item = TKitchen.instance.clip.items_getChild("item1");
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item.gameObject, false, true) { addSize = -Vector2.one * 40f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 103: once item1 is held, points at the frying pan's tagged child with a hole grown
        /// by (50, 10), clears item2, and after next sets cookingFactorFromTutorial to 2000.
        /// </summary>
        void step103(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null)
                {
                    GameObject fryingPan = findTutorObject(TKitchen.instance.clip.items_getChild("fryingPan_101_fryingPan2_102_fryingPan_premium1_104_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, fryingPan) { addSize = new Vector2(50f, 10f) });
                    TKitchen.instance.myPers.item2 = null;
                    next();
                    TKitchen.instance.cookingFactorFromTutorial = 2000;
                }
            }
        }

        /// <summary>
        /// Step 105: points at the clip of the last device's selected item with a hole grown by 40.
        /// </summary>
        void step105(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.lastItemDev.selectItem != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.lastItemDev.selectItem.movieClip.gameObject) { addSize = Vector2.one * 40f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 107: when guest place 1 has a reward, moves the character to (300, 440) and points
        /// at the reward's tagged object.
        /// </summary>
        void step107(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1].reward != null)
                {
                    TKitchen.instance.myPers.moveToDefaultPosition(new Vector2(300f, 440f));

                    GameObject obj = findTutorObject(TGuest.placesMask[1].reward.movieClip);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj) { addSize = new Vector2(20f, 20f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 205: highlights the first guest's tagged recipe object with the multi-button and a
        /// circle, and re-enables the image raycast that step 204 turned off.
        /// </summary>
        void step205(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.count > 0)
                {
                    var image = findTutorObject(TGuest.guestsNow[0].NeedResipies.transform).GetComponentInChildren<UnityEngine.UI.Image>();
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, findTutorObject(TGuest.guestsNow[0].NeedResipies.transform), true, true));
                    image.raycastTarget = true;
                    // There is no next here, so this runs on each tick while current; the guard is
                    // overwritten rather than added again, and step 206 waits for it.
                    if (_stepChecks.ContainsKey("205"))
                    {
                        _stepChecks["205"] = true;
                    }
                    else
                    {
                        _stepChecks.Add("205", true);
                    }
                }
            }
        }

        /// <summary>
        /// Step 207: points at kitchen child "item200080" with the hole shrunk by (55, 35).
        /// </summary>
        void step207(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item200080").gameObject) { addSize = new Vector2(-55f, -35f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 208: moves the character to (40, 100), points at the back oven, clears item2 and
        /// sets cookingFactorFromTutorial to 2000 after next.
        /// </summary>
        void step208(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.moveToDefaultPosition(new Vector2(40f, 100f));

                    GameObject backOven = findTutorObject(TKitchen.instance.clip.items_getChild("backOven_105_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, backOven) { addSize = Vector2.one * 40f });
                    TKitchen.instance.myPers.item2 = null;
                    next();
                    TKitchen.instance.cookingFactorFromTutorial = 2000;
                }
            }
        }

        /// <summary>
        /// Step 210: points at the last device's selected item with the hole grown by (25, 35).
        /// </summary>
        void step210(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.lastItemDev.selectItem != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.lastItemDev.selectItem.movieClip.gameObject) { addSize = new Vector2(25f, 35f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 304: pauses kitchen and game and points at the first guest's recipe with a circle
        /// mask.
        /// </summary>
        void step304(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].getRecipeState == 1)
                {
                    TKitchen.instance.paused = Game.instance.paused = true;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerClick, findTutorObject(TGuest.guestsNow[0].NeedResipies.transform), false, true));
                    next();
                }
            }
        }

        /// <summary>
        /// Step 306: circles "item200034" with no size change.
        /// </summary>
        void step306(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var item = TKitchen.instance.clip.items_getChild("item200034").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = Vector2.one * 0f, isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 307: with item1 held, clears item2 and circles "item16" shrunk by 25.
        /// </summary>
        void step307(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item16").gameObject) { addSize = -Vector2.one * 25f, isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 308: with item2 held, points at the cutting-board object itself rather than a
        /// tagged child.
        /// </summary>
        void step308(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item2 != null)
                {
                    GameObject cuttingBoard = TKitchen.instance.clip.items_getChild("cuttingBoard_107_cuttingBoard_level2_108_cuttingBoardPremium_10094_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, cuttingBoard) { addSize = new Vector2(85f, 35f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 405: circles "item200080" shrunk by 20.
        /// </summary>
        void step405(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var item = TKitchen.instance.clip.items_getChild("item200080").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = new Vector2(-20f, -20f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 406: with item1 held, points at the trash with the hole grown by 25.
        /// </summary>
        void step406(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null)
                {
                    var obj = TKitchen.instance.clip.items_getChild("trash_100_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj) { addSize = Vector2.one * 25f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 407: circles "item5" once item1 is empty.
        /// </summary>
        void step407(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 == null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item5").gameObject) { addSize = new Vector2(-20f, -20f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 408: with item1 held, clears item2 and points at the frying pan's tagged child.
        /// </summary>
        void step408(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;

                    GameObject fryingPan = findTutorObject(TKitchen.instance.clip.items_getChild("fryingPan_101_fryingPan2_102_fryingPan_premium1_104_"));
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, fryingPan) { addSize = new Vector2(40f, 10f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 502: pauses and points at the first guest's recipe with a circle once guest place 1
        /// is visible with recipe state 1; no next.
        /// </summary>
        void step502(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible && TGuest.placesMask[1].getRecipeState == 1)
                {
                    TKitchen.instance.paused = Game.instance.paused = true;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerClick, findTutorObject(TGuest.guestsNow[0].NeedResipies.transform), false, true));
                }
            }
        }

        /// <summary>
        /// Step 504: sets TGuest.newGuestHP to 2 (step 507 resets it to 0), un-pauses guest place 2
        /// and circles "item6".
        /// </summary>
        void step504(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    TGuest.newGuestHP = 2;
                    TGuest.placesMask[2].pause(false);
                    var item = TKitchen.instance.clip.items_getChild("item6").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = new Vector2(-20f, -20f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 505: with item1 held, clears item2 and circles "item3".
        /// </summary>
        void step505(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;

                    GameObject sausage = TKitchen.instance.clip.items_getChild("item3").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, sausage) { addSize = new Vector2(-20f, -20f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 506: with both hands full, sets cookingFactorFromTutorial to 2000 and points at the
        /// pot.
        /// </summary>
        void step506(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                {
                    TKitchen.instance.cookingFactorFromTutorial = 2000;

                    var pot = TKitchen.instance.clip.items_getChild("pot_109_pot_premium1_110_pot2_111_pot_premium2_10045_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, pot) { addSize = new Vector2(115f, 50f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 603: circles "item2" shrunk by 20.
        /// </summary>
        void step603(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var item = TKitchen.instance.clip.items_getChild("item2").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = new Vector2(-20f, -20f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 604: with item1 held, clears item2, sets cookingFactorFromTutorial to 2000 and
        /// points at the cutting board's tagged child.
        /// </summary>
        void step604(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;
                    TKitchen.instance.cookingFactorFromTutorial = 2000;
                    GameObject cuttingBoard = findTutorObject(TKitchen.instance.clip.items_getChild("cuttingBoard_107_cuttingBoard_level2_108_cuttingBoardPremium_10094_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, cuttingBoard) { addSize = new Vector2(85f, 35f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 606: circles the last device's selected item grown by 40.
        /// </summary>
        void step606(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.lastItemDev != null && TKitchen.instance.lastItemDev.selectItem != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.lastItemDev.selectItem.movieClip.gameObject) { addSize = Vector2.one * 40f, isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 607: with item1 held, clears item2 and points at the frying pan's tagged child.
        /// </summary>
        void step607(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;

                    GameObject fryingPan = findTutorObject(TKitchen.instance.clip.items_getChild("fryingPan_101_fryingPan2_102_fryingPan_premium1_104_"));
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, fryingPan) { addSize = new Vector2(40f, 10f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 703: circles "item1" shrunk by 45.
        /// </summary>
        void step703(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var item = TKitchen.instance.clip.items_getChild("item1").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = new Vector2(-45f, -45f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 704: with item1 held, moves the character to its default position, clears item2 and
        /// circles "item11".
        /// </summary>
        void step704(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.moveToDefaultPosition();
                    TKitchen.instance.myPers.item2 = null;
                    var item = TKitchen.instance.clip.items_getChild("item11").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = new Vector2(-25f, -25f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 705: with both hands full, moves the character to its default position and points
        /// at the mixer.
        /// </summary>
        void step705(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                {
                    TKitchen.instance.myPers.moveToDefaultPosition();

                    var mixingBoard = TKitchen.instance.clip.items_getChild("mixer_112_mixer2_124_mixer3_10040_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, mixingBoard) { addSize = new Vector2(25f, 45f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 709: points at the last device's selected item grown by 30.
        /// </summary>
        void step709(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.lastItemDev != null && TKitchen.instance.lastItemDev.selectItem != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.lastItemDev.selectItem.movieClip.gameObject) { addSize = Vector2.one * 30f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 710: with item1 held, clears item2 and points at the frying pan's tagged child.
        /// </summary>
        void step710(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;

                    GameObject fryingPan = findTutorObject(TKitchen.instance.clip.items_getChild("fryingPan_101_fryingPan2_102_fryingPan_premium1_104_"));
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, fryingPan) { addSize = new Vector2(40f, 10f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 905: circles "item7" shrunk by (40, 55).
        /// </summary>
        void step905(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var item = TKitchen.instance.clip.items_getChild("item7").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, item) { addSize = new Vector2(-40f, -55f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 906: with item1 held, clears item2, sets cookingFactorFromTutorial to 2000 and
        /// points at the frying pan.
        /// </summary>
        void step906(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;
                    TKitchen.instance.cookingFactorFromTutorial = 2000;
                    GameObject fryingPan = findTutorObject(TKitchen.instance.clip.items_getChild("fryingPan_101_fryingPan2_102_fryingPan_premium1_104_"));
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, fryingPan) { addSize = new Vector2(40f, 10f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 907: once item1 is empty, calls isDishBurnsOnTechnik(101, false), un-pauses the
        /// last device and circles "item8".
        /// </summary>
        void step907(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null)
                {
                    TKitchen.instance.isDishBurnsOnTechnik(101, false);
                    TKitchen.instance.lastItemDev.pause(false);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item8").gameObject) { addSize = new Vector2(-40f, -40f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 908: with item1 held, clears item2 and circles "item19".
        /// </summary>
        void step908(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    TKitchen.instance.myPers.item2 = null;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item19").gameObject) { addSize = new Vector2(-30f, -30f), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 909: with both hands full, points at the combine board.
        /// </summary>
        void step909(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 != null)
                {
                    GameObject combBoard = TKitchen.instance.clip.items_getChild("combineBoard_116_combineBoard_level2_117_combineBoardPremium_10010_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, combBoard) { addSize = new Vector2(70f, 30f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 911: points at the combine board while item1 is held.
        /// </summary>
        void step911(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    GameObject combBoard = TKitchen.instance.clip.items_getChild("combineBoard_116_combineBoard_level2_117_combineBoardPremium_10010_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, combBoard) { addSize = new Vector2(70f, 30f) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 2605: on the map (no kitchen, openCount 1), when the security post's PostId is 1,
        /// points at its guard's unlock button.
        /// </summary>
        void step2605(int id)
        {
            if (checkStep(id))
            {
                if (_uiManager.openCount == 1 && TKitchen.instance == null && TMapView.instance.securityPost != null)
                {
                    if (TMapView.instance.securityPost.PostId == 1)
                    {
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, TMapView.instance.securityPost.guardView.unlockButton.gameObject) { addSize = new Vector2(90, 40) });
                        next();
                    }
                }
            }
        }

        /// <summary>
        /// Step 7703: circles the first guest's tagged recipe object without the multi-button; no
        /// next, so the overlay's 'next' handler has to advance it.
        /// </summary>
        void step7703(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var target = findTutorObject(TGuest.guestsNow[0].NeedResipies.transform);
                    var stepData = new StepData(TutorialClickTypes.OnPointerClick, target, false, true);
                    setStep(id, stepData);
                }
            }
        }

        /// <summary>
        /// Step 10302: with the time counter present and no BuyItemWindow, pauses and points at its
        /// dish holder; no next.
        /// </summary>
        void step10302(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && _uiManager.findWindow(typeof(BuyItemWindow)) == null)
                {
                    if (TTimeCounter.win != null)
                    {
                        TKitchen.instance.paused = Game.instance.paused = true;
                        setStep(id, new StepData(TutorialClickTypes.OnPointerClick, TTimeCounter.win.dishHolder) { addSize = new Vector2(70f, -25f) });
                    }
                }
            }
        }

        /// <summary>
        /// Step 21603: sets cookingFactorFromTutorial to 2000 and points at the rice cooker.
        /// </summary>
        void step21603(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    TKitchen.instance.cookingFactorFromTutorial = 2000;
                    var obj = TKitchen.instance.clip.items_getChild("riceCookerLvl1_10070_riceCookerLvl2_10071_riceCookerPremium_10072_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj) { addSize = Vector2.one * 25f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 21605: points at the rice cooker again once the last device is no longer busy.
        /// </summary>
        void step21605(int id)
        {
            if (checkStep(id) && TKitchen.instance != null)
            {
                if (!TKitchen.instance.lastItemDev.busy)
                {
                    var obj = TKitchen.instance.clip.items_getChild("riceCookerLvl1_10070_riceCookerLvl2_10071_riceCookerPremium_10072_").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, obj) { addSize = Vector2.one * 25f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 21607: once item1 is empty, moves the character to its default position and asks
        /// for a release on guest place 1's reward chest, with multi-button and circle; no next.
        /// </summary>
        void step21607(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 == null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null)
                {
                    TKitchen.instance.myPers.moveToDefaultPosition();
                    var stepData = new StepData(TutorialClickTypes.OnPointerUp, TGuest.placesMask[1].rewardChest.movieClip.gameObject, true, true) { addSize = new Vector2(-50f, -20f) };
                    setStep(id, stepData);
                }
            }
        }

        /// <summary>
        /// Step 30202: once guest place 1 is visible, circles "item1" and then pauses kitchen and
        /// game.
        /// </summary>
        void step30202(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item1").gameObject, false, true) { addSize = -Vector2.one * 40f });
                    TKitchen.instance.paused = Game.instance.paused = true;
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30203: with item1 held, circles "item30" grown by (60, 50).
        /// </summary>
        void step30203(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.clip.items_getChild("item30").gameObject) { addSize = new Vector2(60, 50), isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30205: with both hands empty, moves the character to its default position and
        /// points at "item50".
        /// </summary>
        void step30205(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null && TKitchen.instance.myPers.item2 == null)
                {
                    TKitchen.instance.myPers.moveToDefaultPosition();
                    var canister = TKitchen.instance.clip.items_getChild("item50").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, canister) { addSize = new Vector2(60, 50) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30207: with both hands empty, starts cooking on device 112 before reading
        /// lastItemDev.selectItem for the target.
        /// </summary>
        void step30207(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null && TKitchen.instance.myPers.item2 == null)
                {
                    TKitchen.instance.cookDishOnTechnik(112);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.lastItemDev.selectItem.movieClip.gameObject) { addSize = Vector2.one * 20f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30209: with item1 empty, points at "item9".
        /// </summary>
        void step30209(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null)
                {
                    var flour = TKitchen.instance.clip.items_getChild("item9").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, flour) { addSize = new Vector2(60, 50) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30210: with item1 held, points at "item46".
        /// </summary>
        void step30210(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 != null)
                {
                    var milk = TKitchen.instance.clip.items_getChild("item46").gameObject;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, milk) { addSize = new Vector2(60, 50) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30212: with openCount 2, both hands empty and CookiesShapePopup settled, points at
        /// its first shape.
        /// </summary>
        void step30212(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && _uiManager.openCount == 2 
                    && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null 
                    && TKitchen.instance.myPers.item2 == null && isWindowReady(typeof(CookiesShapePopup)))
                {
                    var view = (CookiesShapeView)_uiManager.findWindow(typeof(CookiesShapePopup)).view;
                    setStep(id, new StepData(TutorialClickTypes.OnPointerClick, view.getShape(0)) { addSize = Vector2.one * 20f });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30403: runs only while maskRaycast is off (step 30401 turned it off), turns it on
        /// and circles "item15" shrunk by 40, once both hands are empty.
        /// </summary>
        void step30403(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && !_tutorial.tutorialView.maskRaycast && TKitchen.instance.myPers != null && TKitchen.instance.myPers.item1 == null && TKitchen.instance.myPers.item2 == null)
                {
                    _tutorial.tutorialView.maskRaycast = true;

                    Transform pepperBtn = TKitchen.instance.clip.items_getChild("item15");
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, pepperBtn.gameObject) { addSize = -Vector2.one * 40, isCircleMask = true });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 30404: points at "item46" as soon as either hand holds something.
        /// </summary>
        void step30404(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers != null)
                {
                    if (TKitchen.instance.myPers.item1 != null || TKitchen.instance.myPers.item2 != null)
                    {
                        Transform milk = TKitchen.instance.clip.items_getChild("item46");
                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, milk.gameObject) { addSize = new Vector2(60, 50) });
                        next();
                    }
                }
            }
        }

        /// <summary>
        /// Step 30407: points at the last device's selected item grown by 40.
        /// </summary>
        void step30407(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.lastItemDev != null && TKitchen.instance.lastItemDev.selectItem != null)
                {
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, TKitchen.instance.lastItemDev.selectItem.movieClip.gameObject) { addSize = new Vector2(40, 40) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 50901: guarded by '50901'; outside trainingRecipe with openCount 1, pauses, blocks
        /// checkpoints and points at the dispenser's tagged child.
        /// </summary>
        void step50901(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && !TKitchen.instance.trainingRecipe && _uiManager.openCount == 1 && !isStepPassed("50901"))
                {
                    TKitchen.instance.paused = Game.instance.paused = true;
                    _blockOtherSteps = true;
                    var dispenser = findTutorObject(TKitchen.instance.clip.items_getChild("lassiDispenser1_10110_lassiDispenser2_10111_lassiDispenser3_10112_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, dispenser) { addSize = new Vector2(90, 120) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 50902: highlights the tagged child of "item200046" with multi-button and circle.
        /// </summary>
        void step50902(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var magoSyrupButton = findTutorObject(TKitchen.instance.clip.items_getChild("item200046").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, magoSyrupButton, true, true) { addSize = Vector2.one * 25 });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 50903: highlights the tagged child of "item200016" with the multi-button.
        /// </summary>
        void step50903(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var top = findTutorObject(TKitchen.instance.clip.items_getChild("item200016").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, top, true) { addSize = new Vector2(50, 40) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 21: runs only while tutorialState has no "bd" key and '21' is not set.
        /// </summary>
        void step21(int id)
        {
            if (checkStep(id))
            {
                if (!Game.instance.user.tutorialState.hasOwnProperty("bd"))
                {
                    if (TKitchen.instance != null)
                    {
                        // Door test: with a non-time door at least two mansCount is needed; with a
                        // time door the counter must not be finished.
                        if ((TKitchen.instance.loc.doorType != DoorType.time && TKitchen.instance.mansCount >= 2) || (TKitchen.instance.loc.doorType == DoorType.time && !TTimeCounter.win.finished))
                        {
                            if (TKitchen.instance.myPers.item1 != null || TKitchen.instance.myPers.item2 != null)
                            {
                                if (!isStepPassed("21"))
                                {
                                    // Only item1 held: acts when its itemId is 0. Otherwise item2
                                    // is read, which requires item2 to be present when item1 is
                                    // null or both are held.
                                    if (TKitchen.instance.myPers.item1 != null && TKitchen.instance.myPers.item2 == null)
                                    {
                                        if (TKitchen.instance.myPers.item1.itemId == 0)
                                        {
                                            _burnTutorialIsFist = true;
                                            TKitchen.instance.myPers.moveToDefaultPosition();
                                            TKitchen.instance.paused = Game.instance.paused = true;
                                            // Kitchen and game are paused, but the character
                                            // itself is un-paused.
                                            TKitchen.instance.myPers.pause(false);
                                            var trash = TKitchen.instance.clip.items_getChild("trash_100_").gameObject;
                                            setStep(id, new StepData(TutorialClickTypes.OnPointerDown, trash) { addSize = Vector2.one * 25f });
                                            next();
                                        }
                                    }
                                    else if (TKitchen.instance.myPers.item2.itemId == 0)
                                    {
                                        _burnTutorialIsFist = false;
                                        TKitchen.instance.myPers.moveToDefaultPosition();
                                        TKitchen.instance.paused = Game.instance.paused = true;
                                        TKitchen.instance.myPers.pause(false);
                                        var trash = TKitchen.instance.clip.items_getChild("trash_100_").gameObject;
                                        setStep(id, new StepData(TutorialClickTypes.OnPointerDown, trash) { addSize = Vector2.one * 25f });
                                        next();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Step 51: guarded by '51'; when the location XML lists a special whose id is the
        /// coffeemaker and the user owns at least one, starts the coffeemaker chain.
        /// </summary>
        void step51(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && _uiManager.openCount == 1 && !isStepPassed("51"))
                {
                    var specials = TKitchen.instance.locXML["special"];
                    if (specials != null)
                    {
                        XmlNodeList _specials = specials.ChildNodes;

                        foreach (XmlNode special in _specials)
                        {
                            if (special.attrAsInt("id") == (int)BusterItemType.coffeemaker && Game.instance.user.items.find((int)BusterItemType.coffeemaker).count > 0)
                            {
                                // Turns off maskRaycast (step 53 restores it), blocks checkpoints,
                                // sets newGuestHP to 2 and oneCupOnly, and starts cooking on the
                                // coffeemaker before framing it with a NoneClick step.
                                _tutorial.tutorialView.maskRaycast = false;
                                _blockOtherSteps = true;
                                TGuest.newGuestHP = 2;
                                TItemDevice.oneCupOnly = true;
                                TKitchen.instance.cookDishOnTechnik((int)BusterItemType.coffeemaker);
                                var banki = findTutorObject(TKitchen.instance.clip.items_getChild("coffeemaker_10050_coffeemaker2_10051_coffeemaker3_10052_").transform);
                                setStep(id, new StepData(TutorialClickTypes.NoneClick, banki) { addSize = new Vector2(30, 60), isCircleMask = true });
                                // The foreach has no break, so several matching specials would
                                // each run this block; later setStep calls return early but next
                                // runs again each time.
                                next();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Step 52: once guest place 1 is visible and no BuyItemWindow is open, pauses, un-pauses
        /// the first guest and points at the coffeemaker; no next.
        /// </summary>
        void step52(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible && _uiManager.findWindow(typeof(BuyItemWindow)) == null)
                {
                    TKitchen.instance.paused = Game.instance.paused = true;
                    TGuest.guestsNow[0].pause(false);
                    var banki = findTutorObject(TKitchen.instance.clip.items_getChild("coffeemaker_10050_coffeemaker2_10051_coffeemaker3_10052_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, banki) { addSize = new Vector2(30, 60) });
                }
            }
        }

        /// <summary>
        /// Step 54: points at the coffeemaker and moves on.
        /// </summary>
        void step54(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null)
                {
                    var banki = findTutorObject(TKitchen.instance.clip.items_getChild("coffeemaker_10050_coffeemaker2_10051_coffeemaker3_10052_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, banki) { addSize = new Vector2(30, 60) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 56: once item1 is empty, pauses, sets newGuestHP to 0, makes the first guest show
        /// its recipes and points at the coffeemaker.
        /// </summary>
        void step56(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TKitchen.instance.myPers.item1 == null)
                {
                    TKitchen.instance.paused = Game.instance.paused = true;
                    TGuest.newGuestHP = 0;
                    TGuest.guestsNow[0].showRecepies(TimerEvent.TIMER);
                    var coffee = findTutorObject(TKitchen.instance.clip.items_getChild("coffeemaker_10050_coffeemaker2_10051_coffeemaker3_10052_").transform);
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, coffee) { addSize = new Vector2(30, 60) });
                    next();
                }
            }
        }

        /// <summary>
        /// Step 61: guarded by '61'; when the location lists the blender special and the user owns
        /// one, turns off maskRaycast, blocks checkpoints and points at a holding plate.
        /// </summary>
        void step61(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && _uiManager.openCount == 1 && !isStepPassed("61"))
                {
                    var specials = TKitchen.instance.locXML["special"];
                    if (specials != null)
                    {
                        XmlNodeList _specials = specials.ChildNodes;

                        foreach (XmlNode special in _specials)
                        {
                            if (special.attrAsInt("id") == (int)BusterItemType.blender && Game.instance.user.items.find((int)BusterItemType.blender).count > 0)
                            {
                                _tutorial.tutorialView.maskRaycast = false;
                                _blockOtherSteps = true;
                                GameObject findTutorObj;
                                float yGemoOffset = 0f;
                                float yPivotOffset = 0f;
                                // A double blender uses the premium plate and grows the hole
                                // height by 100 with a vertical offset of 0.5; otherwise the plain
                                // plate with no offset.
                                if (Game.instance.user.items.find((int)BusterItemType.blender).isDouble)
                                {
                                    findTutorObj = findTutorObject(TKitchen.instance.clip.items_getChild("holdingPlatePremium_10021_1_").transform);
                                    yGemoOffset = 100f;
                                    yPivotOffset = 0.5f;
                                }
                                else
                                {
                                    findTutorObj = findTutorObject(TKitchen.instance.clip.items_getChild("holdingPlate_10020_1_").transform);
                                }
                                setStep(id, new StepData(TutorialClickTypes.OnPointerDown, findTutorObj) { addSize = new Vector2(20, yGemoOffset), addPos = new Vector2(0, yPivotOffset) });
                                next();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Step 62: once guest place 1 is visible, pauses and points at the same plate chosen as in
        /// step61; no next.
        /// </summary>
        void step62(int id)
        {
            if (checkStep(id))
            {
                if (TKitchen.instance != null && TGuest.placesMask != null && TGuest.placesMask.Length > 1 && TGuest.placesMask[1] != null && TGuest.placesMask[1].IsVisible)
                {
                    TKitchen.instance.paused = Game.instance.paused = true;
                    GameObject find;
                    float yGemoOffset = 0f;
                    float yPivotOffset = 0f;
                    if (Game.instance.user.items.find((int)BusterItemType.blender).isDouble)
                    {
                        find = findTutorObject(TKitchen.instance.clip.items_getChild("holdingPlatePremium_10021_1_").transform);
                        yGemoOffset = 100f;
                        yPivotOffset = 0.5f;
                    }
                    else
                    {
                        find = findTutorObject(TKitchen.instance.clip.items_getChild("holdingPlate_10020_1_").transform);
                    }
                    setStep(id, new StepData(TutorialClickTypes.OnPointerDown, find) { addSize = new Vector2(20, yGemoOffset), addPos = new Vector2(0, yPivotOffset) });
                }
            }
        }

        /// <summary>
        /// Describes what one step highlights: target object, click type, multi-button flag, size
        /// and position adjustments and circle shape; setStep reads it to build the mask.
        /// </summary>
        public struct StepData
        {
            public GameObject aPic;
            public bool multiButton;
            public TutorialClickTypes clickType;
            public Vector2 addSize;
            public Vector2 addPos;
            public Vector2 removeSize;
            public bool isCircleMask;

            /// <summary>
            /// Zeroes every size and position adjustment; callers set addSize, addPos or
            /// isCircleMask through object initialisers afterwards.
            /// </summary>
            public StepData(TutorialClickTypes type = TutorialClickTypes.NoneClick, GameObject pic = null, bool button = false, bool isCircle = false)
            {
                aPic = pic;
                multiButton = button;
                addSize = Vector2.zero;
                removeSize = Vector2.zero;
                addPos = Vector2.zero;
                clickType = type;
                isCircleMask = isCircle;
            }
        }
    }
}
