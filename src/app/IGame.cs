/*
 * Declares the game's top-level contract: start, shop and level entry, the task button counter,
 * server time and products keyed by string to XmlNode.
 */
namespace app
{
    using System.Collections.Generic;
    using System.Xml;
    using mapLib;

    public interface IGame
    {
        void start();
        void updateTaskButton(int completedTaskCount);
        int serverTime { get; }
        void startGame(TMap map, TLocation location);
        /// <summary>
        /// afterLocID defaults to -1, and valuteIsGold below defaults to true. Both defaults are
        /// filled in at each call site at compile time.
        /// </summary>
        void startShop(int afterLocID = -1);

        void showNoValuteAlert(bool valuteIsGold = true);

        Dictionary<string, System.Xml.XmlNode> products { get; }
    }
}
