/*
 * Shows one friend in a list: it loads the avatar, shows a challenge button when the score is 0
 * and an earnings block when it is above 0. A challenge press passes the friend's id to OnClick.
 * setData starts a coroutine, so the object must be active.
 */
using System;
using System.Collections;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    public class FriendItemView : MonoBehaviour
    {
        public Action<string> OnClick;

        public GameObject earnBlock;
        public Text earnCountText;
        public Text orderText;
        public RawImage avatarRawImage;
        public Button challengeButton;

        private FriendListData _model;

        public void setData(FriendListData friendData)
        {
            _model = friendData;
            StartCoroutine(downloadAvatar(friendData.iconUrl));
            // A negative score hides both the button and the earnings block.
            challengeButton.gameObject.SetActive(friendData.score == 0);
            earnBlock.SetActive(friendData.score > 0);
            earnCountText.text = friendData.score.ToString();
        }

        public void challengeButtonPressed()
        {
            if (OnClick != null)
            {
                OnClick(_model.id);
            }
        }

        private IEnumerator downloadAvatar(string avatarUrl)
        {
            if (string.IsNullOrEmpty(avatarUrl))
            {
                yield break;
            }
            WWW www = new WWW(avatarUrl);

            yield return www;
            // The avatar is shown only when a texture arrives. Otherwise the image is left as it
            // was.
            if (www.texture != null)
            {
                avatarRawImage.texture = www.texture;
                avatarRawImage.enabled = true;
            }
            www.Dispose();
        }
    }
}
