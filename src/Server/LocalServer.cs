using System;
using System.Collections.Generic;
using Engine;
using Engine.Net;
using Engine.Time;
using LitJson;
using Net;
using Xmls;
using Zenject;

namespace Server
{
    /// <summary>
    ///     The game server's logic on the device. Each gameplay request goes to the executer of its
    ///     prefix (class Server.&lt;Name&gt;Executer with a static execute(URLRequest, onComplete));
    ///     the authorize request is answered with the player data (for a player who is not logged
    ///     in, with today's daily bonus made first). The executers, locations and
    ///     controllers reach the player's state through instance.
    /// </summary>
    public class LocalServer : ILocalServer
    {
        private const string KEY_ITEMS = "i";

        private static readonly Dictionary<string, string> EXECUTERS = new Dictionary<string, string>
        {
            { RequestPrefix.LEVEL_START, "LevelStartExecuter" },
            { RequestPrefix.LEVEL_COMPLETE, "LevelCompleteExecuter" },
            { RequestPrefix.BONUS_LEVEL_START, "BonusLevelStartExecuter" },
            { RequestPrefix.BONUS_LEVEL_COMPLETE, "BonusLevelCompleteExecuter" },
            { RequestPrefix.ITEMS_BUY, "ItemsBuyExecuter" },
            { RequestPrefix.ITEMS_USE, "ItemsUseExecuter" },
            { RequestPrefix.SAVE_FAKE_OPENING, "SaveFakeOpeningExecuter" },
            { RequestPrefix.POST_OPEN, "PostOpenExecuter" },
            { RequestPrefix.DAILY_BONUS, "DailyBonusExecuter" },
            { RequestPrefix.GET_CHEST_REWARD, "GetChestRewardExecuter" },
            { RequestPrefix.GET_CHIEF_REWARD, "GetChiefRewardExecuter" },
            { RequestPrefix.TASK_REWARD_GIVE, "TaskRewardGiveExecuter" },
            { RequestPrefix.REQUEST_TYPE_OFFER, "GetActiveOffersExecuter" },
            { RequestPrefix.BUY_SECOND_OFFER, "BuyOfferExecuter" },
            { RequestPrefix.OFFER_INIT, "OfferInitExecuter" },
            { RequestPrefix.TUTORIAL_UPDATE, "TutorialUpdateExecuter" },
            { RequestPrefix.UPDATE_PRODUCTS_TIMER, "UpdateProductsTimerExecuter" },
            { RequestPrefix.VIRAL_POST, "ViralQuestControllerExecuter" }
        };

        public static LocalServer instance;

        private ITime _time;

        /// <summary>
        /// Values cached by the server objects between requests ("u_v", "u_h", "i", "p_e").
        /// </summary>
        public Dictionary<string, object> properties;

        public ISUser user;
        public ISProgress progress;

        /// <summary>
        /// The inventory {itemId:{c:count}}.
        /// </summary>
        public JsonData items;

        public GameXmlWrapper gameXML;
        public OffersXmlWrapper offersXML;
        public TournamentXmlWrapper tourXML;

        public int unixTime
        {
            get { return _time.unixTimeStamp(); }
        }

        public void init(DiContainer container)
        {
            _time = container.Resolve<ITime>();
            gameXML = container.Resolve<GameXmlWrapper>();
            offersXML = container.Resolve<OffersXmlWrapper>();
            tourXML = container.Resolve<TournamentXmlWrapper>();
            instance = this;
            reload();
        }

        /// <summary>
        /// Reads the player data again and drops the cached values; LocalDataManager calls it when
        /// the data is replaced.
        /// </summary>
        public void reload()
        {
            properties = new Dictionary<string, object>();
            user = new SUser { userObject = (JsonData)LocalDataManager.getDataByKey(string.Empty, "u") };
            progress = new SProgress { progressObject = (JsonData)LocalDataManager.getDataByKey(string.Empty, "p") };
            items = (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_ITEMS);
        }

        public void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            if (request.url == RequestPrefix.AUTORIZE)
            {
                if (!app.Game.instance.isLoggedIn)
                {
                    new SDailyLocation().openBonus();
                }
                onComplete(LocalDataManager.getPrefsData(LocalDataManager.AI_KEY), request);
                return;
            }

            string name;
            Type executer = EXECUTERS.TryGetValue(request.url, out name) ? ReflectionHelper.findType("Server." + name) : null;
            if (executer == null)
            {
                throw new ArgumentException("LocalServer: no executer for " + request.url);
            }
            var execute = (Action<URLRequest, Action<object, URLRequest>>)Delegate.CreateDelegate(
                typeof(Action<URLRequest, Action<object, URLRequest>>), executer.GetMethod("execute"));
            execute(request, onComplete);
        }
    }
}
