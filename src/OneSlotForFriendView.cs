/*
 * Shows one friend-help slot and lets the user buy an empty one. The status string picks an empty
 * buyable slot, a chef slot, or a friend avatar loaded from a link. Buying checks money against
 * the fixed cost and asks the server. serverRespond then updates the local unlocks, deducts the
 * cost, calls OnClick and posts analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using app;
using LitJson;
using mapLib;
using Net;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class OneSlotForFriendView : MonoBehaviour {
	[Inject]
	private readonly IUnlocksAll _unlockAll;
	[Inject]
	private readonly FlashVars _flashVars;
	[Inject]
	private readonly IServerFacade _serverFacade;
	
	public Text moneyTF;
    public RawImage icon;
	public GameObject buyPositionBtn;
	[SerializeField]
	private Texture2D _defaultCheffAvatar;
	[SerializeField]
	private Texture2D _defaultAvatar;

	[HideInInspector]
	public System.Action OnClick;
	private ClickReciever clickListener;
	private const int COST_POSITION = 5;
	private int _position;


	/// <summary>
	/// "0" shows the buy button and the default avatar, and "1" shows the chef avatar. Any other
	/// value is passed to giveAvatarLink, and the avatar is loaded from the link it returns.
	/// </summary>
	public void createOneBlockForFriend(GameObject clip, int value, string value2) {
		_position = value;
		moneyTF.text = COST_POSITION.ToString();
        if (value2 == "0")
        {
            buyPositionBtn.SetActive(true);
            icon.texture = _defaultAvatar;
        }
        else if (value2 == "1")
        {
            buyPositionBtn.SetActive(false);
            icon.texture = _defaultCheffAvatar;
        }
        else
        {
            buyPositionBtn.SetActive(false);
            createAvatar(icon, _unlockAll.giveAvatarLink(value2));
        }
	}

    private void createAvatar(RawImage clip, string avatarLink) {
		RawImage img = clip;
		object[] a = new object[] {
			img,
			avatarLink
		};
		StartCoroutine(imageLoad(a));
	}

    IEnumerator imageLoad(object[] parms) {
		RawImage img = (RawImage)parms[0];
		string url = (string)parms[1];

		// The image stays hidden until a texture arrives; an empty URL leaves it hidden.
		img.enabled = false;

		if (string.IsNullOrEmpty(url)) {
			yield break;
		}

		WWW www = new WWW(url);

		yield return www;

		img.texture = www.texture;
		img.enabled = true;
		www.Dispose();
	}

	public void buyPosition() {
		// Money is checked locally first: with less than 5, only the alert shows and no request is
		// sent.
		if (Game.instance.user.money < COST_POSITION) {
			Game.instance.showNoValuteAlert(false);
			return;
		}

		_serverFacade.itemsBuy(serverRespond, null, "1000", false);
	}

	/// <summary>
	/// After purchase, the first "0" slot over all unlocks becomes "1", as the server's record does.
	/// </summary>
	private void serverRespond(object data) {
		for (int i = 0; i < Game.instance.user.unlocks.Length; i++) {
			var unlock = Game.instance.user.unlocks[i];
			var keys = unlock.Keys;

			foreach (string id in keys) {
				IList items = unlock[id] as IList;
				for (int j = 0; j < items.Count; j++) {
					var status = Game.instance.user.unlocks[i][id][j].ToString();
					if (status == "0") {
						Game.instance.user.unlocks[i][id][j] = "1";
						goto filled;
					}
				}
			}
		}
		// This label is also reached when no "0" entry exists, so the cost is deducted either way.
		// OnClick is called without a null check and must be set.
		filled:
		Game.instance.user.money -= COST_POSITION;
		OnClick();

		analytics.DevToDevController.instance.inAppPurchase("unlock","unlock", 1, new Dictionary<string, int>{{"money",COST_POSITION}});
		analytics.DevToDevController.postEvent("typeFbPost1");
	}
}
