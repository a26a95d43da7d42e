/*
 * Holds the data for one entry of the messages list, which MessageWindowView creates and hands to
 * a MessageItemView. The constructor stores the id, type, key, item id and the handler to call for
 * the entry, finds the sender among the user's app friends for the icon and name, and picks the
 * gifts XML node whose id equals the type. It then sets the title by message type, and the text
 * and button label by action type.
 */
using System;

using UnityEngine;

using Zenject;

using Engine;

using NoAvatar = utils.AvatarDataManager;
using LitJson;

using utils;
using app;

namespace Kitchen
{
    public class MMessage : MonoBehaviour
    {
        public const string TYPE_0 = "0";
        public const string TYPE_1 = "1";
        public const string TYPE_2 = "2";
        public const string TYPE_3 = "3";
        public const string TYPE_4 = "4";
        public const string TYPE_5 = "5";
        public const string TYPE_6 = "6";
        public const string TYPE_7 = "7";
        public const string TYPE_8 = "8";
        public const string TYPE_9 = "9";

        public const string TYPE_NOTIFY_MESSAGE = "10";

        public const int ACTION_NONE = 0;
        public const int ACTION_OPEN_QUIZ = 1;
        public const int ACTION_OPEN_BANK = 2;
        public const int ACTION_OPEN_OFFER = 3;
        public const int ACTION_OPEN_ENERGY_SHOP = 4;
        public const int ACTION_TOURNAMENT_START = 5;
        public const int ACTION_TOURNAMENT_END = 6;

        public string id;	                //	id
        public string type;	                //	msg_type
        public string userName;	            //	FB_msg_name
        public string userIcon;	            //	FB_msg_img
        public string key;
        public System.Xml.XmlNode xml;
        public String item;
        /// <summary>
        /// -1 means no reward; only tournament-end messages with a t.i value set it, and the window
        /// opens a reward only when it is 0 or more.
        /// </summary>
        public int reward = -1;

        public System.Action<MessageItemView, bool> giveHandler;   //	delete message

        //  для сообщений в список уведомлений
        public int actionType;
        public string text;
        public string buttonText;

        public MMessage(DiContainer container, string id, string type, System.Action<MessageItemView, bool> handler,
            string key = "", string itemID = "", int actionType = ACTION_NONE, string text = "", JsonData msgData = null)
        {
            FlashVars flashVars = container.Resolve<FlashVars>();

            this.id = id;
            this.type = type;
            this.key = key;
            item = itemID;
            giveHandler = handler;

            Models.BaseUser user = Game.instance.user.getAppFriend(id);
            userIcon = user != null ? user.bigImageUrl : null;
            // type must be an integer string, as Convert.ToInt32 throws otherwise; xml is the gift
            // whose id attribute equals that number.
            xml = XmlDataAdapter.findChild(Game.instance.gameXML["gifts"], delegate(System.Xml.XmlNode x)
            {
                return XmlDataAdapter.attrAsInt(x, "id") == Convert.ToInt32(type);
            });

            // Types 8, 9 and the notify type get fixed localized titles; the notify type also
            // replaces the friend icon with the stat_url variable plus a localized image path.
            if (type == TYPE_8)
            {
                userName = Game.instance.getText("ASK_FOR_PREMIUM_MSG_REQUEST");
            }
            else if (type == TYPE_9)
            {
                userName = Game.instance.getText("ASK_FOR_PREMIUM_MSG_RESPOND");
            }
            else if(type == TYPE_NOTIFY_MESSAGE)
            {
                userName = Game.instance.getText("ASK_FOR_PREMIUM_MSG_RESPOND");
                userIcon = flashVars.getVar("stat_url") + Game.instance.getText("NOTIFY_MESSAGE_IMG_URL");
            }
            else
            {
                // Without a matching friend, other types fall back to the BOSS text and a null
                // icon.
                userName = user != null ? user.firstname + " " + user.lastname : Game.instance.getText("BOSS");
            }


            switch (actionType)
            {
                case ACTION_TOURNAMENT_END:
                    string locationId = string.Empty;

                    // For msgData {"t":{"i":2,"p":"7"}} reward becomes 2 and PLACE in the text
                    // becomes 7; a missing p replaces PLACE with an empty string and a missing i
                    // leaves reward at -1.
                    if(msgData != null && JsonDataAdapter.hasOwnProperty(msgData, "t"))
                    {
                        if(JsonDataAdapter.hasOwnProperty(msgData["t"], "i"))
                        {
                            reward = (int)msgData["t"]["i"];
                        }

                        if(JsonDataAdapter.hasOwnProperty(msgData["t"], "p"))
                        {
                            locationId = msgData["t"]["p"].ToString();
                        }
                    }

                    this.text = Game.instance.getText("TOURNAMENT_MSG_2").Replace("PLACE", locationId);
                    buttonText = Game.instance.getText("GET");
                    break;
                case ACTION_TOURNAMENT_START:
                    this.text = Game.instance.getText("TOURNAMENT_MSG_1");
                    buttonText = Game.instance.getText("BUTTON_ENTRANCE");
                    break;
                default:
                    // Only for other action types is the passed text shown as is, with the GO_TO
                    // button label.
                    this.text = text;
                    buttonText = Game.instance.getText("GO_TO");
                    break;
            }
            this.actionType = actionType;
        }
    }
}
