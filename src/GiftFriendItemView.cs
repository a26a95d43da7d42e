/*
 * Shows one friend row with either an invite button or a gift button, loads the friend's avatar,
 * and sends a social notification when a button is pressed. Both buttons lead to pressSend, which
 * picks the message from the friend's level. In the gift path the notification callback posts a
 * gift payload to the server. The server callback then adds that payload to the user's sent list
 * and destroys the row. initFriendItem must run before Start, because Start reads _friendData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Models;
using Net;
using Social;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using utils;
using Zenject;
using Feature = Engine.Feature;
using analytics;

public class GiftFriendItemView : MonoBehaviour
{
    [Inject]
    private ILog _log;

    [Inject, UsedImplicitly]
    private readonly ISocialManager _socManager;
    [Inject, UsedImplicitly]
    private readonly IServerFacade _serverFacade;
    [Inject, UsedImplicitly]
    private readonly IUIManager _uiManager;

    [SerializeField]
    private RawImage _friendSocialImage;
    [SerializeField]
    private Button _inviteButton;
    [SerializeField]
    private Button _giftButton;

    private FriendListData _friendData;

    private JsonData _sendFriend;

    public void initFriendItem(FriendListData friendData)
    {
        _friendData = friendData;

        // A level of zero or more shows the gift button, and any negative level shows the invite
        // button.
        bool needGift = _friendData.level >= 0;

        _inviteButton.gameObject.SetActive(!needGift);
        _giftButton.gameObject.SetActive(needGift);
    }

    private void Start()
    {
        // This throws if initFriendItem has not stored a friend by the time Unity calls Start.
        StartCoroutine(downloadAvatar(_friendData.iconUrl));
    }

    public void invitePressed()
    {
        pressSend();
    } 

    /// <summary>
    /// This is the notification callback for the gift path and ignores both arguments. A friend
    /// with an empty id gets no gift request.
    /// </summary>
    private void friendsNotification(string arg1, string[] arg2)
    {
        if (!string.IsNullOrEmpty(_friendData.id))
        {
            // The payload is kept in a field because sendGift later adds this same object to the
            // user's sendGift list.
            _sendFriend = new JsonData();
            _sendFriend.SetJsonType(JsonType.Object);
            _sendFriend["i"] = _friendData.id;
            _sendFriend["t"] = 7;
            // The server receives a one-element JSON array of these objects.
            JsonData[] sendVal = new JsonData[] { _sendFriend };

            _serverFacade.sendGift(sendGift,
                                   null,
                                   externalLib.Json.ToJson(sendVal, false, false));
            DevToDevController.postEvent("typeFbPost2");
        }
    }

    private void onInviteCompleteHandler(bool obj)
    {}

    private void onCompleteNotification(string arg1, string[] arg2)
    {
        DevToDevController.postEvent("typeFbPost3");
    }

    public void giftPressed()
    {

        pressSend();
    }

    /// <summary>
    /// This is the callback passed to _serverFacade.sendGift. It records the payload built in
    /// friendsNotification and then removes this row from the scene.
    /// </summary>
    private void sendGift(object obj)
    {
        app.Game.instance.user.sendGift.Add(_sendFriend);
        Destroy(gameObject);
    }

    /// <summary>
    /// The image stays hidden until a texture has been assigned, so an empty URL leaves the avatar
    /// blank.
    /// </summary>
    private IEnumerator downloadAvatar(string avatarUrl)
    {
        _friendSocialImage.enabled = false;

        if (string.IsNullOrEmpty(avatarUrl))
        {
            yield break;
        }

        var www = new WWW(avatarUrl);

        yield return www;
        _friendSocialImage.texture = www.texture;

        _friendSocialImage.enabled = true;

        www.Dispose();
    }

    private void pressSend()
    {
        var toIds = new[] { _friendData.id };
            
        // Only a level of exactly -1 takes the challenge path. Any other level sends the gift text
        // with friendsNotification as the callback.
        if (_friendData.level != -1)
        {
            OnlineChecker.checkOnline(() =>
            {
                _socManager.socialNetwork.sendNotification(string.Empty,
                        app.Game.instance.getText("GOLD_100_MESSAGE"),
                        toIds, string.Empty, friendsNotification);                  
            });
        }
        else
        {
            var random = new System.Random();
            // Next excludes its upper bound, so randId is 1 or 2, and the key is
            // CHALLENGE_NOTIFICATION_1 or CHALLENGE_NOTIFICATION_2.
            int randId = random.Next(1, 3);
            // The two challenge calls differ only in their fourth argument: an empty string when
            // callFriendActive is set, and "INVITE" otherwise.
            if (_socManager.socialNetwork.callFriendActive)
            {
                OnlineChecker.checkOnline(() =>
                {
                    _socManager.socialNetwork.sendNotification(string.Empty,
                        app.Game.instance.getText("CHALLENGE_NOTIFICATION_" + randId.ToString()),
                        toIds, string.Empty, onCompleteNotification);
                });   
            }
            else
            {
                OnlineChecker.checkOnline(() =>
                {
                    _socManager.socialNetwork.sendNotification(string.Empty,
                        app.Game.instance.getText("CHALLENGE_NOTIFICATION_" + randId.ToString()),
                        toIds, "INVITE", onCompleteNotification);
                });
            }
                
        }
    }
}
