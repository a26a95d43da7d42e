/*
 * Drives one friend entry in a friend list. connect stores a FriendListData and redraws it, and
 * the buttons send gifts or invites as social network notifications. A friend counts as in the
 * game when level is 0 or more. That flag, set in updateView, decides which of the level label,
 * gift, invite, bonus and crown objects are visible, and which branch inviteButtonClick takes. A
 * gift is sent as a notification first. Its callback then posts the record to the server, and on
 * success the record joins user.sendGift, which update scans so the gift button stays hidden on
 * later redraws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Models;
using Social;
using app;
using Net;
using analytics;
using Engine;
using utils;
using LitJson;
using externalLib;
using Kitchen;


public class FriendIconRenderData : MonoBehaviour {

    [Inject] ILog _log;
    [Inject] readonly ISocialManager _socManager;
    [Inject] readonly IServerFacade _serverFacade;

    public GameObject defaultAratarIcon;
    public RawImage avatarRawImage;
    public GameObject inviteButton;
    public GameObject giftButton;
    public GameObject level;

    public GameObject plusOneBaks;
    public GameObject crown;

    FriendListData _fListData;
    bool _friendInGame;
    private JsonData _giftData;

    /// <summary>
    /// Hides the avatar before loading, so an empty iconUrl leaves it hidden; otherwise the image
    /// reappears once the download finishes and its texture is assigned.
    /// </summary>
    private IEnumerator imageLoad() {
        avatarRawImage.enabled = false;
        if (string.IsNullOrEmpty(_fListData.iconUrl)) {
            yield break;
        }
        var www = new WWW(_fListData.iconUrl);
        yield return www;

        avatarRawImage.texture = www.texture;
        avatarRawImage.enabled = true;

        www.Dispose();
        Canvas.ForceUpdateCanvases();
    }

    public void connect(FriendListData data) {
        _fListData = data;
        if (_fListData != null) {
            updateView();
        }
    }

    public void updateView() {
        StartCoroutine(imageLoad());
        // Example: level -1 marks a friend not in the game, so the invite button and plusOneBaks
        // show, and the gift button and level label stay hidden.
        _friendInGame = _fListData.level>=0;

        level.gameObject.SetActive(false);
        if (_friendInGame) {
            level.SetActive(true);
            level.gameObject.transform.GetComponentInChildren<Text>().text = _fListData.level.ToString();
        }

        giftButton.SetActive(_friendInGame);//ОТКЛЮЧАЕТСЯ ВО ВРЕМЯ КЛИКА, ЕСЛИ УСПЕШНО ОТПРАВИЛ
        inviteButton.SetActive(!_friendInGame);
        plusOneBaks.SetActive(!_friendInGame);
        crown.SetActive(false);

        // Статус короны
        if (TVipStatus.vipTime > 0L) {
            // The crown appears only while TVipStatus.vipTime is positive and the friend is both
            // in the game and VIP.
            checkVipCrown();
        }

        // Runs last so that a gift already sent to this friend hides the gift button that was just
        // switched on above.
        update();
    }

    private void checkVipCrown() {
        if (_friendInGame) { //Если бы не проверка внутренняя, то у невипа Бак+1 я бы включал в любом случае
            var ur = app.Game.instance.user.getAppFriend(_fListData.id);
            if (!ur.isVip) {  //Носит ли в вип
                return;
            }
            plusOneBaks.SetActive(false);
            crown.SetActive(true);
        }
    }

    /// <summary>
    /// Matches records of the shape built in giveFriendHandler: "i" equal to this friend's id and
    /// "t" whose text is "1". One match is enough to hide the gift button.
    /// </summary>
    public void update() {
        // Обычен ли подарок отправлен
        foreach (var item in app.Game.instance.user.sendGift) {
            if (item != null && JsonDataAdapter.hasOwnProperty(item, "i") && JsonDataAdapter.hasOwnProperty(item, "t") && item["i"].ToString() == _fListData.id && item["t"].ToString() == "1") { //связан ли данный компонент с юзером кому отправляется подарок
                giftButton.SetActive(false);
                return;
            }
        }

    }

    public void giftButtonClick() {
        OnlineChecker.checkOnline(delegate () {
            var toIds = new[] { _fListData.id };
            _socManager.socialNetwork.sendNotification(string.Empty, app.Game.instance.getText("FRIEND_ENERGY_GIFT"), toIds, string.Empty, giveFriendHandler);
        });
    }

    private void giveFriendHandler(string arg1, string[] arg2) {
        DevToDevController.postEvent("typeFbPost1");
        OnlineChecker.checkOnline(delegate () {
            var jsonObject = new JsonData();
            jsonObject.SetJsonType(JsonType.Object);
            jsonObject["i"] = _fListData.id;//id юзера, кому отправляется подарок
            jsonObject["t"] = 1;//Id Подарка
            // Kept so onSuccessGiftSendHandler can append the same record to user.sendGift.
            _giftData = jsonObject;
            JsonData[] gifts = new[] { jsonObject };
            _serverFacade.sendGift(onSuccessGiftSendHandler, onFaultGiftSendHandler, Json.ToJson(gifts));
        });
    }

    private void onFaultGiftSendHandler(string obj) {
        // Failure only logs; the gift button stays visible, so the user can try again.
        _log.logWarning("Gift send Error" + obj);
    }

    private void onSuccessGiftSendHandler(object obj) {
        app.Game.instance.user.sendGift.Add(_giftData);
        giftButton.SetActive(false);
    }

    public void inviteButtonClick() {
        var toIds = new[] { _fListData.id };
        Debug.Log("inviteButtonClick " + _fListData.id + " | toIds " + toIds);
        if (_friendInGame) {
            OnlineChecker.checkOnline(delegate () {
                _socManager.socialNetwork.sendNotification(string.Empty, app.Game.instance.getText("FRIEND_ENERGY_GIFT"), toIds, string.Empty, giveFriendHandler);
            });
        } else {
            var rnd = new System.Random();
            // Next's upper bound is exclusive, so randId is 1 or 2 and the text key is
            // CHALLENGE_NOTIFICATION_1 or CHALLENGE_NOTIFICATION_2.
            var randId = rnd.Next(1, 3);
            // The two branches differ only in the fourth argument, empty or "INVITE", chosen by
            // callFriendActive.
            if (_socManager.socialNetwork.callFriendActive) {
                OnlineChecker.checkOnline(delegate () {
                    _socManager.socialNetwork.sendNotification(string.Empty, app.Game.instance.getText("CHALLENGE_NOTIFICATION_" + randId), toIds, string.Empty, onCompleteNotification);
                });
            } else {
                OnlineChecker.checkOnline(delegate () {
                    _socManager.socialNetwork.sendNotification(string.Empty, app.Game.instance.getText("CHALLENGE_NOTIFICATION_" + randId), toIds, "INVITE", onCompleteNotification);
                });
            }
        }
    }

    private void onCompleteNotification(string arg1, string[] arg2) {
        DevToDevController.postEvent("typeFbPost3");
    }
}
