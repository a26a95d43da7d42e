/*
 * Declares the contract for a player's account state: energy and its timer, gold, money, keys,
 * lottery and tournament resources, daily counters, VIP, actions and quests. Most values come in
 * add, dec, get and set forms, and the JSON-shaped parts travel as LitJson JsonData. The whole
 * record is exposed as userObject and paired with save().
 */
namespace Server
{
    using System.Xml;
    using LitJson;

    public interface ISUser
    {
        void addBonus(System.Xml.XmlNode bonus);
        void addLotteryTokens(int value);
        void addProductsForNewest(int openLevel);
        void decEnergy(int value);
        void decGold(int value);
        void decKeys(int value);
        void decMoney(int value);
        void addEnergy(int value);
        void addGold(int value);
        void addInfinityEnegryTime(int count);
        void addKeys(int value);
        void addMoney(int value);
        void addTournamentResource(int value);
        int getDailyCounter();
        int getDailyReceive();
        int getDailyReceiveDate();
        int getEnergy();
        int getEnergyTime();
        int getGold();
        /// <summary>
        /// The hero id is a uint, the only unsigned value here. getHero and setHero both use uint,
        /// so callers holding an int must convert it.
        /// </summary>
        uint getHero();
        int getInfinityEnegryTime();
        int getKeys();
        int getLastTime();
        /// <summary>
        /// getUnlockLevels returns object, while setUnlockLevels takes JsonData. Callers must cast
        /// the result before using it as JsonData.
        /// </summary>
        object getUnlockLevels();
        int getMaxEnergy();
        int getMoney();
        LitJson.JsonData getActiveActionData();
        LitJson.JsonData getActiveActions();
        LitJson.JsonData getVIPfield(string field);
        LitJson.JsonData getViralQuest();
        LitJson.JsonData getVip();
        void save();
        void setEnergy(int energy);
        void setEnergyTime(int energyTime);
        void setDailyCounter(int d);
        void setDailyReceive(int dr);
        void setDailyReceiveDate(int r);
        void setActiveActions(LitJson.JsonData a);
        void setViralQuest(LitJson.JsonData a);
        void setGold(int value);
        void setHero(uint hero);
        void setKeys(int value);
        void setLastTime(int lastTime);
        void setMaxEnergy(int energy);
        void setMoney(int value);
        void setUnlockLevels(LitJson.JsonData data);
        void updateEnergy();
        void updateTutorialNew(LitJson.JsonData updated);
        void setVip(LitJson.JsonData updated);
        JsonData userObject { get; set; }
        bool vipIsActive();
    }
}
