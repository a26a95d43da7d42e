/*
 * Periodically sends local progress to the server and applies the reply. A one-shot coroutine
 * waits SYNC_TIME seconds, and then restartSyncTime schedules the next one and sends if canSend
 * holds. Flash-var updates, level end (when enabled) and forceSync can also trigger a send.
 * canSend needs the game online, changed local data, at least one flash-var update, no level in
 * play and a non-empty session. On success, returned user data updates local progress, user fields
 * and listeners. Errors are passed to onError.
 */
using LitJson;
using Server;
using Social;
using System.Collections;
using UnityEngine;
using utils;
using Zenject;
using Engine;
using Kitchen;
using Net;

namespace Server
{
    public class SyncProgressManager : ISyncProgressManager
    {
        private const string TAG_USER_DATA = "ud";
        private const string TAG_PROGRESS = "p";
        private const string TAG_LEVEL = "c";

        /// <summary>
        /// Starts at the minimum. It is replaced from flash vars and raised to
        /// AppConstants.MIN_SYNC_TIME if it is lower.
        /// </summary>
        private int SYNC_TIME = AppConstants.MIN_SYNC_TIME;
        private const int DEBUG_MODE = 0;

        private IServerFacade _serverFacade;
        private FlashVars _flashVars;
        private ICoroutineHost _coroutineProvider;
        private ILog _log;

        private bool _isPlaying;
        /// <summary>
        /// Set only by the flash-var handler. Until then canSend stays false, so timer ticks do not
        /// send.
        /// </summary>
        private bool _zeroPackageSent;
        private bool _isLevelEndSyncEnabled;

        private Coroutine _timerCoroutine;

        /// <summary>
        /// Records whether the latest flash-var update reported changed user data. It is passed to
        /// onProgressUpdate when the reply has no "ud", and cleared after every reply or error.
        /// </summary>
        private bool _userDataWasUpdated;

        public static event SyncProgressManagerEvent onProgressUpdate;
        public static event SyncProgressManagerErrorEvent onError;
        public static event SyncProgressManagerUiUpdateEvent onProgressUiUpdate;

        [Inject]
        public void Construct(ILog log, IServerFacade serverFacade, FlashVars flashVars, ISocialManager sManager, ICoroutineHost coroutineProvider)
        {
            ServerFacade.OnLevenStart += onLevelStartHandler;

            var game = app.Game.instance;
            game.OnChanged += onFlashVarsUpdateHandler;

            SocialManager.OnLogout += onLogoutHandler;

            _log = log;
            _serverFacade = serverFacade;
            _flashVars = flashVars;
            _coroutineProvider = coroutineProvider;
        }

        private void onFlashVarsUpdateHandler(string type, object arg2, object arg3)
        {
            switch (type)
            {
                case "flashVarsUpdated":
                    // Only a boxed true counts. Null or any other type gives false.
                    _userDataWasUpdated = arg2 != null && arg2 is bool && (bool)arg2;

                    // The default is 30 seconds when the flash var is absent.
                    SYNC_TIME = int.Parse(_flashVars.getVar(FlashVars.SECONDS_TO_MARGE_PROGRESS, 30).ToString());
                    _isLevelEndSyncEnabled = int.Parse(_flashVars.getVar(FlashVars.MERGE_AFTER_LVL_END, 0).ToString()) == 1;

                    if (SYNC_TIME < AppConstants.MIN_SYNC_TIME) { SYNC_TIME = AppConstants.MIN_SYNC_TIME; }

                    updateTimerDelay();

                    // Forcing both flags makes canSend pass the data checks, so restartSyncTime
                    // below reschedules the timer and normally sends at once.
                    LocalDataManager.progressDataChanged = _zeroPackageSent = true;
                    restartSyncTime();

                    break;
                case "onLevelEnd":
                    onLevelEnd();
                    break;
                default:
                    break;
            }
        }

        private void updateTimerDelay()
        {
            if (_timerCoroutine != null)
            {
                _coroutineProvider.StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
            }

            // The coroutine runs once. Repetition comes from onTicHandler calling restartSyncTime,
            // which starts a new one.
            _timerCoroutine = _coroutineProvider.StartCoroutine(syncTimer(SYNC_TIME));
        }

        private IEnumerator syncTimer(int delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            onTicHandler();
        }

        private void onLevelStartHandler(int level)
        {
            // While this is true, canSend is false, so ticks and forceSync skip sending until
            // onLevelEnd.
            _isPlaying = true;
        }

        private void onLevelEnd()
        {
            _isPlaying = false;

            if (_isLevelEndSyncEnabled)
            {
                // When level-end sync is disabled, progress waits for the next timer tick.
                restartSyncTime();
            }
        }

        private void onLogoutHandler()
        {
            if (_timerCoroutine != null)
            {
                // Stops further ticks. A later flash-var update or a call to init starts the timer
                // again.
                _coroutineProvider.StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
                _isLevelEndSyncEnabled = false;
            }
        }

        #region Public

        public void init()
        {
            // Does not stop an existing timer. restartSyncTime calls this only when none is
            // stored.
            _timerCoroutine = _coroutineProvider.StartCoroutine(syncTimer(SYNC_TIME));
        }

        public void forceSync()
        {
            if (canSend)
            {
                trySynchronizeProgress();
            }
        }

        #endregion

        #region Handlers

        private void onTicHandler()
        {
            restartSyncTime();
        }

        #endregion

        #region Private

        private void restartSyncTime()
        {
            if (_timerCoroutine != null)
            {
                _coroutineProvider.StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
                _timerCoroutine = _coroutineProvider.StartCoroutine(syncTimer(SYNC_TIME));
            }
            else
            {
                init();
            }

            if (canSend)
            {
                trySynchronizeProgress();
            }
        }

        private void trySynchronizeProgress()
        {
            // Cleared before the request, so changes made while it is in flight mark the data
            // again. A failed request does not set the flag back.
            LocalDataManager.progressDataChanged = false;

            var progress = LocalDataManager.getProgress();
            var lastLevel = LocalDataManager.getDataByKey(TAG_PROGRESS, TAG_LEVEL);
            // "0" is sent when no last level is stored.
            string lastLevelId = "0";
            if (lastLevel != null)
            {
                lastLevelId = lastLevel.ToString();
            }
            _serverFacade.syncProgress(onSyncComplete, onSyncError, progress, lastLevelId, DEBUG_MODE);
        }

        private void onSyncError(string obj)
        {
            _userDataWasUpdated = false;

            onError(obj);
        }

        private void onSyncComplete(object obj)
        {
            var responce = obj as JsonData;
            _log.log("[ PROGRESS SYNC SUCCESS ]");

            if (JsonDataAdapter.hasOwnProperty(responce, TAG_USER_DATA))
            {
                _log.log("[ PROGRESS RESPONSE ] :: " + responce[TAG_USER_DATA].ToJson());
                // updateUserData reads values back from LocalDataManager, so progress must be
                // updated before it is called.
                LocalDataManager.updateProgress(responce[TAG_USER_DATA]);
                LocalDataManager.updateAi(responce[TAG_USER_DATA], false);

                updateUserData();

                ProgressManagerHelper.checkAfterProgressUpdate(responce[TAG_USER_DATA], onProgressUpdate, onProgressUiUpdate);
            }
            else
            {
                _log.log("[ PROGRESS RESPONSE ] :: " + responce.ToJson());
                // With no "ud" in the reply, listeners only learn whether the flash-var update had
                // changed user data.
                onProgressUpdate(_userDataWasUpdated);
            }

            _userDataWasUpdated = false;
        }

        private void updateUserData()
        {
            var vipStatusJd = LocalDataManager.getDataByKey("u", "v") as JsonData;
            app.Game.instance.user.vipStatusInfo = vipStatusJd;

            var userUd = LocalDataManager.getDataByKey("u", "h") as JsonData;
            if (userUd != null)
            {
                uint hero;
                // A hero value that cannot be parsed sets 0. A missing value leaves the current
                // hero unchanged.
                if (uint.TryParse(userUd.ToString(), out hero))
                {
                    app.Game.instance.user.hero = hero;
                }
                else
                {
                    app.Game.instance.user.hero = 0;
                }
            }
            
            if (vipStatusJd != null && JsonDataAdapter.hasOwnProperty(vipStatusJd, "c"))
            {
                // The VIP end date comes from the "c" field of the stored VIP info.
                long endData = JsonDataAdapter.toLong(vipStatusJd["c"]);
                Kitchen.TVipStatus.instance.setNewEndDate(endData);
            }

            // The quest info is replaced only when the user already has some. If the store has
            // none, the old value is kept and a warning is logged.
            if (app.Game.instance.user != null && app.Game.instance.user.viralQuestInfo != null)
            {
                var viralQuestJd = (JsonData)LocalDataManager.getDataByKey(string.Empty, "vq");
                if (viralQuestJd != null)
                {
                    Debug.LogFormat("PROGRESS :: updateUserData vq={0}", viralQuestJd.ToJson());
                    app.Game.instance.user.viralQuestInfo = viralQuestJd;
                }
                else
                {
                    Debug.LogWarningFormat("PROGRESS :: updateUserData vq={0}", viralQuestJd);
                }
            }
        }
        #endregion
        public bool canSend
        {
            get
            {
                return app.Game.instance.isOnline
                    && LocalDataManager.progressDataChanged
                    && _zeroPackageSent
                    && !_isPlaying
                    && !string.IsNullOrEmpty(_flashVars.getVar(FlashVars.SESSION, null).ToString());
            }
        }
    }
}
