/*
 * Turns an optional reward XML node into the SavePanelData shown when saving. CalculateReward
 * marks the reward as received when no node is given. Otherwise it reads the id and count of the
 * first reward entry. It passes the id to setRewardSprite, which picks a sprite key from the id or
 * from the game's item definitions and loads the icon through the library.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using app;
using kitchenLib;
using utils;

namespace Kitchen
{
    using uiLib = kitchenLib.uiLib;

    public class RewardCalculation
    {
        public static SavePanelData CalculateReward(XmlNode rewardNode, ILibrary library)
        {
            SavePanelData _data = new SavePanelData();

            // A null node means the reward was already collected, so no sprite or count is filled
            // in.
            if (rewardNode != null)
            {
                _data.isRewardReceived = false;
                // Only the first reward is used; the node needs a "rewards" element with at least
                // one "reward" child, or the indexing fails.
                XmlNode rewardsNode = XmlDataAdapter.getChildrenOfType(rewardNode["rewards"], "reward")[0];
                _data.rewardSprite = setRewardSprite(XmlDataAdapter.attrAsString(rewardsNode, "id"), library);
                _data.rewardCount = XmlDataAdapter.attrAsInt(rewardsNode, "count", false);
            }
            else
                _data.isRewardReceived = true;

            return _data;
        }
        static Sprite setRewardSprite(string idKey, ILibrary library)
        {
            Sprite _sprite = new Sprite();

            // "money" and "gold" serve directly as library keys, while "900" and "999" map to
            // fixed keys.
            switch (idKey)
            {
                case "money":
                    _sprite = uiLib.ItemIcon.getIcon(library.createObject<Sprite>(idKey));
                    break;
                case "gold":
                    _sprite = uiLib.ItemIcon.getIcon(library.createObject<Sprite>(idKey));
                    break;
                case "900":
                    _sprite = uiLib.ItemIcon.getIcon(library.createObject<Sprite>("30900"));
                    break;
                case "999":
                    _sprite = uiLib.ItemIcon.getIcon(library.createObject<Sprite>("picEnergy"));
                    break;
                default:
                    // Other ids are matched against the "prod" children of the game's "items"
                    // element, and the match's "pic" attribute names the sprite.
                    List<XmlNode> prods = XmlDataAdapter.getChildrenOfType(Game.instance.gameXML["items"], "prod");
                    XmlNode prodNode = prods.Find(x => XmlDataAdapter.attrAsString(x, "id") == idKey);
                    if (prodNode != null)
                    {
                        _sprite = uiLib.ItemIcon.getIcon(library.createObject<Sprite>(XmlDataAdapter.attrAsString(prodNode, "pic")));
                    }
                    else
                    {
                        // With no matching prod, findChild runs the same id test over the "items"
                        // element instead.
                        XmlNode itemNode = XmlDataAdapter.findChild(Game.instance.gameXML["items"], x =>XmlDataAdapter.attrAsString(x, "id") == idKey);
                        _sprite = uiLib.ItemIcon.getIcon(library.createObject<Sprite>(XmlDataAdapter.attrAsString(itemNode, "pic")));
                    }
                    break;
            }

            return _sprite;
        }
    }
}
