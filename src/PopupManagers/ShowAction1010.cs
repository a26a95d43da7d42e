/*
 * Popup step after a lost level, which runs as soon as it is constructed. If the user's after-lose
 * offer applies, the offer window opens first and the hint popup follows when it closes; otherwise
 * the hint popup comes directly. The hint popup opens only on a replay and calls the given close
 * action when it closes.
 */
using app;
using Engine.Localization;
using Models;
using System;
using System.Xml;
using utils;
using kitchenLib.uiLib;
using UnityEngine;

namespace PopupManagers
{
    public class ShowAction1010 : PopupLogicCore
    {
        public ShowAction1010(PopupActors actors, Kitchen.StartKitchenData data, Action close) : base(actors)
        {
            Show(data, close);
        }

        void Show(Kitchen.StartKitchenData startKitchenData, Action close)
        {
            IMUser user = _logicActors.user;
            // The offer applies only when it is active, the current level lies between its "ls"
            // and "le" bounds inclusive, and one-time offer 1010 is active. For example, ls 5 and
            // le 8 accept levels 5 through 8.
            if (user.offerAfterLoseActive != null && user.currentLevelId <= int.Parse(user.offerAfterLoseActive["le"].ToString())
                                          && user.currentLevelId >= int.Parse(user.offerAfterLoseActive["ls"].ToString())
                                          && user.isOneTimeOfferActive("1010"))
            {
                Engine.Window wnd = _logicActors.uiManager.showWindow(typeof(Kitchen.TOfferAfterLose), -1, (sender, result) =>
                {
                    ShowHintsAfterLoosePopup(startKitchenData.location.location.xml, startKitchenData.replay, close);
                });
            }
            else
            {
                ShowHintsAfterLoosePopup(startKitchenData.location.location.xml, startKitchenData.replay, close);
            }
        }

        void ShowHintsAfterLoosePopup(XmlNode locationXMLNode, bool isReplay, Action close)
        {
            if (!isReplay)
            {
                // Without a replay no hint window opens, and close is not called on this path.
                return;
            }

            string hintName = null;
            int lost = XmlDataAdapter.attrAsInt(locationXMLNode.SelectSingleNode("mans"), "lost");
            int essentialDishId = XmlDataAdapter.attrAsInt(locationXMLNode.SelectSingleNode("recipes"), "essentialId");
            int time = XmlDataAdapter.attrAsInt(locationXMLNode, "time");

            // The hint type follows the first rule that matches: a positive lost on mans, then an
            // essential dish, then a time limit, otherwise serving clients. For example, lost 0
            // and essentialId 12 give ESSENTIAL_DISH_TYPE.
            if (lost > 0)
            {
                hintName = Kitchen.HintsTypes.POSSIBLE_TO_LOSE_TYPE;
            }
            else if (essentialDishId > 0)
            {
                hintName = Kitchen.HintsTypes.ESSENTIAL_DISH_TYPE;
            }
            else if (time > 0)
            {
                hintName = Kitchen.HintsTypes.TIME_TYPE;
            }
            else
            {
                hintName = Kitchen.HintsTypes.SERVE_CLIENTS_TYPE;
            }

            XmlNodeList hintNodeList = _logicActors.gameXML["hint"].SelectNodes(hintName);
            // The int overload of Random.Range excludes its max, so the index runs from 0 to Count
            // minus 1.
            int hintIndex = UnityEngine.Random.Range(0, hintNodeList.Count);
            string id = XmlDataAdapter.attrAsString(hintNodeList[hintIndex], "id");

            string text = _logicActors.localization["HINT_" + hintName + "_" + id];

            // The hint window receives the hint id and its localized text; when it closes, close
            // runs if one was given.
            Engine.Window wnd = _logicActors.uiManager.showWindow(typeof(Kitchen.THintsAfterLooseWindow), -1,
                (sender, result) =>
                {
                    if (close != null)
                    {
                        close();
                    }
                }).setData(new object[] { id, text });
        }
    }
}
