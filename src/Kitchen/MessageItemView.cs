/*
 * Shows one inbox message row for an MMessage whose string type code decides the avatar, which
 * texts appear, which of two buttons shows and what its click does. setData stores the model, has
 * setMessageViewByType reset and rebuild the row for that type, then picks the item icon, so a
 * pooled row can be rebound to any message. Click handlers either call the server facade at once
 * or first send a social-network notification to the message's id and make the server call from
 * its callback. The server callbacks they pass all end in the model's giveHandler with this view,
 * and closeMessage dismisses a row mostly through the same requests with different flags.
 */
namespace Kitchen {
    using app;
    using Engine;
    using Engine.Bindings;
    using kitchenLib.uiLib;
    using Facebook.Unity;
    using LitJson;
    using Models;
    using Net;
    using Server;
    using Social;
    using System.Collections;
    using System.Collections.Generic;
    using Engine.Localization;
    using UnityEngine;
    using UnityEngine.UI;
    using utils;
    using Zenject;

    using System.Xml;

    public class MessageItemView : MonoBehaviour {
        /// <summary>
        /// Picks which of the three avatar images is visible; setMessageAvatar hides all three and
        /// turns on only the one asked for.
        /// </summary>
        private enum MessageAvatarType {
            defaultMessageAvatar,
            defaultPlayerAvatar,
            playerAvatar
        }

        /// <summary>
        /// Picks which action button is visible; none hides both, and is used when a row has no
        /// action or the premium limit is reached.
        /// </summary>
        private enum MessageButtonType {
            none,
            blueButton,
            greenButton
        }

        [Inject]
        private ILog _log;
        [Inject]
        private readonly ILocalization _localization;
        [Inject]
        private readonly ILibrary _library;
        [Inject]
        private readonly IServerFacade _serverFacade;
        [Inject]
        private readonly ISocialManager _socialManager;

        [SerializeField] Image _itemImage;
        [SerializeField] Image _playerDefaultAvatar;
        [SerializeField] Image _messageDefaultAvatar;
        [SerializeField] RawImage _avatarRawImage;
        [SerializeField] Button _greenButton;
        [SerializeField] Button _blueButton;
        [SerializeField] Text _giftNameText;
        [SerializeField] Text _userNameText;
        [SerializeField] Text _messageText;
        [SerializeField] Text _premiumLimitText;
        [SerializeField] Text _buttonText;

        /// <summary>
        /// Notification body for the send handlers. Only types 1, 3, 7 and 8 set it, so a rebound
        /// row of another type keeps the old text, which its handlers never send.
        /// </summary>
        private string _textInNotification = string.Empty;
        private MMessage _model;
        /// <summary>
        /// Premium help cap for type 8: a premiumRequestCount of 4 or more shows the limit text
        /// with no button, while 3 still allows the give button.
        /// </summary>
        private const int COUNT_HELP_PREMIUM = 3;

        /// <summary>
        /// Holds the same node as _model.xml and is cached by setData; the icon lookup reads its
        /// "pic" attribute.
        /// </summary>
        public XmlNode xml { get; private set; }

        public string key {
            get { return _model.key; }
        }

        public string id {
            get { return _model.id; }
        }

        public string itemID {
            get { return _model.item; }
        }

        public MMessage model {
            get { return _model; }
        }

        /// <summary>
        /// Only type 8 rows react. They switch to the limit state without checking
        /// premiumRequestCount and hide both buttons, so any blue listener stays attached but can't
        /// be clicked.
        /// </summary>
        public void updatePosition() {
            if (_model.type != "8")
                return;

            _premiumLimitText.text = _localization["ASK_FOR_PREMIUM_LIMIT"];
            setMessageButtons(MessageButtonType.none);
            _premiumLimitText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Order matters: the view rebuild clears listeners and texts before the icon is chosen.
        /// Types 8 and 9 load the icon from the item id, type 10 has none, and every other type
        /// uses the "pic" attribute.
        /// </summary>
        public void setData(MMessage model) {
            _model = model;
            xml = _model.xml;
            setMessageViewByType();
            // The image is re-enabled on every binding because type 10 disables it, and a reused
            // row would otherwise stay without an image.
            _itemImage.enabled = true;

            if (_model.type == "8" ||
                _model.type == "9") {
                addItemIcon(_model.item);
            } else if (_model.type != "10") {
                _itemImage.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(XmlDataAdapter.attrAsString(xml, "pic")));
            } else {
                _itemImage.enabled = false;
            }
        }

        /// <summary>
        /// Dismisses the message instead of accepting it, zeroing actionType first. Types 3 and 5
        /// send the same requests as their accept paths but with false. Types 1 and 7 send giftGet
        /// with true, as the notification path does. Type 8 sends premiumSend with 0 where the give
        /// path sends 1, and type 10 marks the message shown. Other types make no server call and
        /// go straight to giveHandler.
        /// </summary>
        public void closeMessage() {
            _model.actionType = 0;
            switch (_model.type) {
                case "3":
                    _serverFacade.unlockRequest(giftGetHandler, null, _model.id, false);
                    break;
                case "5":
                    _serverFacade.energyRequest(giftGetHandler, null, _model.id, false);
                    break;
                case "1":
                case "7":
                    _serverFacade.giftGet(giftGetHandler, null, key, true);
                    break;
                case "8":
                    _serverFacade.premiumSend(giftGetHandler, null, _model.id, 0);
                    break;
                //mail
                case "10":
                    _serverFacade.notifyMessageShown(giftGetHandler, null, _model.id);
                    break;
                default:
                    _model.giveHandler(this, true);
                    break;
            }
        }

        /// <summary>
        /// Tries an HD sprite keyed "id" plus the item id, then the bare id as a library path. When
        /// neither exists it only logs, leaving the sprite from the previous binding.
        /// </summary>
        private void addItemIcon(string idIcon) {
            string imageId = ItemIcon.CorrectHDImageId("id" + idIcon);
            Sprite sprite = ItemIcon.GetSpriteForHDSavely(_library, imageId);
            if (sprite != null) {
                _itemImage.sprite = ItemIcon.getIcon(sprite);
            } else if (_library.isPathAvailable(idIcon)) {
                _itemImage.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(idIcon));
            } else {
                Debug.LogError("library does not contain path : " + idIcon);
            }
        }

        /// <summary>
        /// Hides every text and strips both buttons' listeners first, so nothing from an earlier
        /// type leaks into this one. A code that matches no case leaves the texts hidden and adds
        /// no listener, while button and avatar visibility keep their earlier state.
        /// </summary>
        private void setMessageViewByType() {
            _messageText.gameObject.SetActive(false);
            _giftNameText.gameObject.SetActive(false);
            _userNameText.gameObject.SetActive(false);
            _premiumLimitText.gameObject.SetActive(false);
            _buttonText.gameObject.SetActive(false);
            _blueButton.onClick.RemoveAllListeners();
            _greenButton.onClick.RemoveAllListeners();

            switch (_model.type) {
                case "10":
                    setMessageAvatar(MessageAvatarType.defaultMessageAvatar);
                    _messageText.text = _model.text;
                    _messageText.gameObject.SetActive(true);
                    // A type 10 message with a nonzero actionType gets a blue button labelled with
                    // the model's own text; the gift and user names are filled but kept hidden.
                    if (_model.actionType != 0) {
                        _buttonText.text = _model.buttonText;
                        _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                        _userNameText.text = _model.userName;
                        setMessageButtons(MessageButtonType.blueButton);
                        // Earlier listeners are cleared at the top of this method, so a row that
                        // gets setData again keeps only this handler.
                        _blueButton.onClick.AddListener(onActionClick);
                        _buttonText.gameObject.SetActive(true);
                        _giftNameText.gameObject.SetActive(false);
                        _userNameText.gameObject.SetActive(false);
                    } else {
                        setMessageButtons(MessageButtonType.none);
                    }
                    break;
                case "0":
                    // A null icon shows the default avatar right away; any other value goes to the
                    // download coroutine, which also falls back for an empty string.
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "1":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET_AND_GIVE"];
                    // The get-and-give click sends this as the notification text before the gift
                    // request.
                    _textInNotification = _localization["FRIEND_ENERGY_GIFT"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.greenButton);
                    _greenButton.onClick.AddListener(getAndGiveHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "2":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "3":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET"];
                    // Sent as the notification text when the help-unlock button is pressed, before
                    // the unlock request.
                    _textInNotification = _localization["NOTIFICATION_FOR_PREMIUM_SEND"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getHelpUnlockHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "4":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getUnlockHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "5":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["BUY_ENERGY_BTN_HELP"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getEnergyHelpHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "6":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getEnergyAcceptHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    // Tells the server that the energy request was seen each time the row is
                    // bound, with no callbacks.
                    _serverFacade.energyRequestShown(null, null);
                    break;
                case "7":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET_AND_GIVE"];
                    _textInNotification = _localization["GOLD_100_MESSAGE"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.greenButton);
                    _greenButton.onClick.AddListener(getAndGiveHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    break;
                case "8":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _textInNotification = _localization["NOTIFICATION_FOR_PREMIUM_SEND"];
                    // Over the cap, the row shows only the limit text; no listener is added, so
                    // there is nothing to click.
                    if (Game.instance.user.premiumRequestCount > COUNT_HELP_PREMIUM) {
                        _premiumLimitText.text = _localization["ASK_FOR_PREMIUM_LIMIT"];
                        setMessageButtons(MessageButtonType.none);
                        _premiumLimitText.gameObject.SetActive(true);
                    } else {
                        _buttonText.text = _localization["GIVE"];
                        _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                        _userNameText.text = _model.userName;
                        setMessageButtons(MessageButtonType.blueButton);
                        _blueButton.onClick.AddListener(sendNotificationPremium);
                        _buttonText.gameObject.SetActive(true);
                        _giftNameText.gameObject.SetActive(true);
                        _userNameText.gameObject.SetActive(true);
                    }
                    break;
                case "9":
                    if (_model.userIcon == null) {
                        setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                    } else {
                        StartCoroutine(downloadAvatar(_model.userIcon));
                    }
                    _buttonText.text = _localization["GET"];
                    _giftNameText.text = _localization["GIFTS_" + XmlDataAdapter.attrAsString(_model.xml, "id")];
                    _userNameText.text = _model.userName;
                    setMessageButtons(MessageButtonType.blueButton);
                    _blueButton.onClick.AddListener(getPremiumAcceptHandler);
                    _buttonText.gameObject.SetActive(true);
                    _giftNameText.gameObject.SetActive(true);
                    _userNameText.gameObject.SetActive(true);
                    // Like type 6, this reports the premium request as shown on every binding.
                    _serverFacade.premiumRequestShown(null, null);
                    break;
            }
        }

        /// <summary>
        /// Action button of a type 10 message: it sends the same request closeMessage uses for that
        /// type, then hands off through giftGetHandler.
        /// </summary>
        private void onActionClick() {
            _serverFacade.notifyMessageShown(giftGetHandler, null, _model.id);
        }

        /// <summary>
        /// The plain accept for types 0 and 2 passes false, where the get-and-give and dismiss
        /// paths pass true.
        /// </summary>
        private void getHandler() {
            _serverFacade.giftGet(giftGetHandler, null, key, false);
        }


        /// <summary>
        /// Type 9 accept: addPremium runs in the server callback to update the local item count.
        /// </summary>
        private void getPremiumAcceptHandler() {
            _serverFacade.premiumAccept(addPremium, null, _model.id);
        }

        /// <summary>
        /// Counts the accepted premium item locally. The message's item string is converted to int,
        /// which throws if it isn't numeric, the user's matching item count goes up by one, and
        /// then the row is handed back.
        /// </summary>
        private void addPremium(object o) {
            MItem item = Game.instance.user.items.find(System.Convert.ToInt32(_model.item));
            item.count++;
            SItem items = new SItem();
            items.addItem(item.code.ToString(), item.count);
            _model.giveHandler(this, true);
        }

        /// <summary>
        /// Type 6 accept: addEnergy applies the energy locally from the server callback.
        /// </summary>
        private void getEnergyAcceptHandler() {
            _serverFacade.energyAccept(addEnergy, null, _model.id);
        }

        /// <summary>
        /// The message id is the single recipient; premiumSend with 1 happens only in the
        /// notification callback.
        /// </summary>
        private void sendNotificationPremium() {
            var filterSocialNetworkUsers = new List<string>() { _model.id };
            _socialManager.socialNetwork.sendNotification("title", _textInNotification, filterSocialNetworkUsers, string.Empty, getPremiumSendHandler);
        }

        private void getPremiumSendHandler(string s, string[] strings) {
            _serverFacade.premiumSend(giftGetHandler, null, _model.id, 1);

            analytics.DevToDevController.postEvent("typeFbPost6");
        }

        /// <summary>
        /// Adds the reward only below maxEnergy and only when energySets holds soft, "998" and
        /// count. The sum is clamped: energy 28, max 30 and count 5 give 33, stored as 30, while
        /// the local server still gets 5. giveHandler runs whether or not energy was added.
        /// </summary>
        private void addEnergy(object o) {
            if (Game.instance.user.energy < Game.instance.user.maxEnergy && JsonDataAdapter.hasOwnProperty(Game.instance.user.energySets, "soft") && JsonDataAdapter.hasOwnProperty(Game.instance.user.energySets["soft"], "998") && JsonDataAdapter.hasOwnProperty(Game.instance.user.energySets["soft"]["998"], "count")) {
                int count = JsonDataAdapter.toInt(Game.instance.user.energySets["soft"]["998"]["count"]);
                Game.instance.user.energy += count;
                Game.instance.user.energy = (Game.instance.user.energy > Game.instance.user.maxEnergy) ? Game.instance.user.maxEnergy : Game.instance.user.energy;
                LocalServer.instance.user.addEnergy(count);
            }
            _model.giveHandler(this, true);
        }

        /// <summary>
        /// Used by types 1 and 7: the notification goes first, and the gift request is sent only
        /// from its callback.
        /// </summary>
        private void getAndGiveHandler() {
            var filterSocialNetworkUsers = new List<string>() { _model.id };
            _socialManager.socialNetwork.sendNotification("title", _textInNotification, filterSocialNetworkUsers, string.Empty, friendNotificationHandler);
        }

        /// <summary>
        /// Type 4 accept; the server callback finishes through giftGetHandler.
        /// </summary>
        private void getUnlockHandler() {
            _serverFacade.unlockAccept(giftGetHandler, null, _model.id);
        }

        /// <summary>
        /// The type 5 help button sends energyRequest with true, the counterpart of false in
        /// closeMessage.
        /// </summary>
        private void getEnergyHelpHandler() {
            _serverFacade.energyRequest(giftGetHandler, null, _model.id, true);
        }

        /// <summary>
        /// Type 3 help: unlockRequest with true is sent only after the notification reports back.
        /// </summary>
        private void getHelpUnlockHandler() {
            var filterSocialNetworkUsers = new List<string>() { _model.id };
            _socialManager.socialNetwork.sendNotification("title", _textInNotification, filterSocialNetworkUsers, string.Empty, unlockRequestComplete);
        }

        private void unlockRequestComplete(string s, string[] strings) {
            _serverFacade.unlockRequest(giftGetHandler, null, _model.id, true);
        }

        /// <summary>
        /// Callback of getAndGiveHandler's notification; it sends giftGet with true, the same
        /// request closeMessage sends for types 1 and 7.
        /// </summary>
        private void friendNotificationHandler(string s, string[] strings) {
            _serverFacade.giftGet(giftGetHandler, null, key, true);
        }

        /// <summary>
        /// The response object is ignored, and the row is handed to the model's giveHandler.
        /// </summary>
        private void giftGetHandler(object o) {
            _model.giveHandler(this, true);
        }

        /// <summary>
        /// Shows at most one button, and hides both for none.
        /// </summary>
        private void setMessageButtons(MessageButtonType buttonsType) {
            switch (buttonsType) {
                case MessageButtonType.blueButton:
                    _blueButton.gameObject.SetActive(true);
                    _greenButton.gameObject.SetActive(false);
                    break;
                case MessageButtonType.greenButton:
                    _greenButton.gameObject.SetActive(true);
                    _blueButton.gameObject.SetActive(false);
                    break;
                default:
                    _greenButton.gameObject.SetActive(false);
                    _blueButton.gameObject.SetActive(false);
                    break;
            }
        }

        private void setMessageAvatar(MessageAvatarType avatarType) {
            _avatarRawImage.gameObject.SetActive(false);
            _playerDefaultAvatar.gameObject.SetActive(false);
            _messageDefaultAvatar.gameObject.SetActive(false);
            switch (avatarType) {
                case MessageAvatarType.defaultMessageAvatar:
                    _messageDefaultAvatar.gameObject.SetActive(true);
                    break;
                case MessageAvatarType.defaultPlayerAvatar:
                    _playerDefaultAvatar.gameObject.SetActive(true);
                    break;
                case MessageAvatarType.playerAvatar:
                    _avatarRawImage.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// An empty URL falls back to the default player avatar with no request. Otherwise the raw
        /// image is shown once the download finishes, with whatever texture it produced. Until then
        /// the row keeps its previous avatar state.
        /// </summary>
        private IEnumerator downloadAvatar(string avatarUrl) {
            if (string.IsNullOrEmpty(avatarUrl)) {
                setMessageAvatar(MessageAvatarType.defaultPlayerAvatar);
                yield break;
            }
            var www = new WWW(avatarUrl);
            yield return www;
            _avatarRawImage.texture = www.texture;
            setMessageAvatar(MessageAvatarType.playerAvatar);
        }
    }
}
