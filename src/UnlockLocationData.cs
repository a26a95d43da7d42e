/*
 * Drives the visuals of one unlock point on the map: the arrow, the click on the stairs and the
 * friend avatars shown in its slots. Clicks reach onClickHandler from a child ClickReciever and
 * raise OnStairsClicked once the point is active. refreshAvatarOnMap reads the user's unlock
 * entry, where each slot holds "0" for empty, "1" for the default character picture, or a friend
 * id whose image is downloaded by a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using mapLib;

public class UnlockLocationData : MonoBehaviour
{
    private mapLib.IUnlocksAll _unlockAll;
    private string _startUrl;
    private ClickReciever clickListener;

    private bool _isActive;
    public GameObject arrow;
    public GameObject block;
    public GameObject[] friendsAvatars;
    [SerializeField]
    Texture2D _defaultCheffAvatar;

    [HideInInspector]
    public Action OnStairsClicked;

    public IUnlocksAll unlockAll
    {
        set { _unlockAll = value; }
    }

    public string startUrl
    {
        set { _startUrl = value; }
    }

    void Start() {
        // A ClickReciever must exist among the children, otherwise the AddListener call throws.
        clickListener = gameObject.GetComponentInChildren<ClickReciever>();
        clickListener.onClick.AddListener(onClickHandler);
    }

    private void OnDestroy() {
        if (clickListener != null) {
            clickListener.onClick.RemoveListener(onClickHandler);
        }

        if (_imageLoadCoroutine != null) {
            StopCoroutine(_imageLoadCoroutine);
        }
    }

    private void onClickHandler(bool isDown, PointerEventData eventData, object passedObject) {
        // Fires on release only, and only once the point has been made active.
        if (!isDown && _isActive && OnStairsClicked != null) {
            OnStairsClicked();
        }
    }

    public void viewUpdate(bool isVisible)
    {
        arrow.SetActive(isVisible);
        // Hiding the arrow does not clear _isActive; nothing here sets it back to false.
        if (isVisible)
            _isActive = true;  
    }

    public void clickUpdate(int unlockLevel)
    {
        // Example: with maxOpenLevelId 12, unlock level 10 activates the point and level 12 does
        // not.
        if (app.Game.instance.user.maxOpenLevelId > unlockLevel)
            _isActive = true;
    }

    public void refreshAvatarOnMap(int value)
    {
        if(app.Game.instance.user.unlocks.Length > value)
        {
            LitJson.JsonData data = value == app.Game.instance.user.unlocks.Length ? app.Game.instance.user.unlocks[value-1] : app.Game.instance.user.unlocks[value];
            if(data != null)
            {
                System.Collections.IDictionary dictionary = (System.Collections.IDictionary)data;
                System.Collections.ICollection keys = dictionary.Keys;

                foreach (string k in keys)
                {
                    System.Collections.IList list = (System.Collections.IList)dictionary[k];
                    // Slot i uses friendsAvatars[i], so a list longer than that array throws.
                    for (int i = 0; i < list.Count; i++)
                    {
                        LitJson.JsonData friendID = data[k][i];

                        switch (friendID.ToString())
                        {
                            case "0":
                                break;
                            case "1":
                                // game character id
                                RawImage raw = friendsAvatars[i].GetComponentInChildren<RawImage>();
                                raw.texture = _defaultCheffAvatar;
                                break;
                            default:
                                // An unknown friend gives an empty link, and imageLoad then leaves
                                // the slot unchanged.
                                createAvatar( friendsAvatars[i], _unlockAll.giveAvatarLink(friendID.ToString()));
                                break;
                        }
                    }
                }
            }
        }
    }

	Coroutine _imageLoadCoroutine;
    void createAvatar(GameObject clip, string avatarLink)
    {
        RawImage img = clip.GetComponentInChildren<RawImage>();
		object[] parms = new object[]{ img, avatarLink };
		// Only the newest load is kept here, so OnDestroy can stop only that one.
		this._imageLoadCoroutine = StartCoroutine(imageLoad(parms));
		
    }

    System.Collections.IEnumerator imageLoad(object[] parms)
    {
        RawImage img = (RawImage)parms[0];
		string url = (string)parms[1];
		if (!string.IsNullOrEmpty (url)) {
			// The image is hidden while it downloads and shown again with the fetched texture.
			img.enabled = false;
			WWW www = new WWW (url);
			yield return www;
			img.texture = www.texture;
			img.enabled = true;
			www.Dispose ();
		}
		yield return null;
    }
}
