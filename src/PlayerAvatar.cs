/*
 * Loads a profile picture from a URL into a RawImage with a coroutine and shows the image object
 * only once a texture arrives. A null or empty URL leaves the image unchanged.
 */
using Social;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAvatar : MonoBehaviour
{
    [SerializeField]
    private RawImage ProfileImage;

    public void Init(string url)
    {
        StartCoroutine(DownloadAvatar(url));
    }

    IEnumerator DownloadAvatar(string avatarUrl)
    {
        if (string.IsNullOrEmpty(avatarUrl))
        {
            yield return null;
        }
        else
        {
            WWW www = new WWW(avatarUrl);
            // Yields until the download finishes.
            yield return www;

            if (www.texture != null)
            {
                ProfileImage.texture = www.texture;
                ProfileImage.gameObject.SetActive(true);
            }
        }
    }
}
