/*
 * Shows a banner picked from bundled textures by id and reports clicks with the banner's bundle
 * and scheme ids. updateView stores those ids for playPressed. imageLoad is a coroutine that would
 * instead download the image from _url.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    public class BannerItemView : MonoBehaviour
    {
        public GameObject defaultPicture;
      
         public RawImage urlPicture;
        public Texture2D[] backPictures;

        private string _url;
        private string _bundleId;
        private string _schemeId;
        /// <summary>
        /// This is the pixel size of the blank texture used when no bundled picture matches.
        /// </summary>
        private Vector2 _backSize = new Vector2(361f, 98f); 

        public System.Action<string, string> OnBannerClicked;

        public void playPressed()
        {
            if (OnBannerClicked != null)
            {
                OnBannerClicked(_bundleId, _schemeId);
            }
        }

        public void updateView(string idUrl, string bundle_id, string scheme_id)
        {
            urlPicture.texture = getBackTextureById(idUrl);
            urlPicture.enabled = true;
            // SetNativeSize sizes the RawImage to the texture's pixels, so the fallback makes the
            // banner 361×98.
            urlPicture.SetNativeSize();
            _url = idUrl;
            _bundleId = bundle_id;
            _schemeId = scheme_id;
        }

        /// <summary>
        /// The match is on the asset name, and the first texture whose name equals id is used.
        /// </summary>
        private Texture2D getBackTextureById(string id)
        {
            for (var i = 0; i < backPictures.Length; i++)
            {
                if (backPictures[i].name == id)
                {
                    return backPictures[i];
                }
            }
            return new Texture2D((int)_backSize.x, (int)_backSize.y);
        }

        private IEnumerator imageLoad()
        {
            urlPicture.enabled = false;
            defaultPicture.SetActive(false);
            // Both pictures are hidden first. An empty URL shows only the default picture, and a
            // download error leaves both hidden.
            if (string.IsNullOrEmpty(_url))
            {
                defaultPicture.SetActive(true);
                yield break;
            }

            // The using block disposes the request when the coroutine ends, including on the error
            // branch.
            using (WWW www = new WWW(_url))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarningFormat("downloadAvatar error={0}", www.error);
                    yield break;
                }
                urlPicture.texture = www.texture;
                urlPicture.enabled = true;
            }
        }
    }
}
