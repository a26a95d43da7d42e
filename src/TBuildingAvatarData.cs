/*
 * Shows a building avatar: update switches between two avatar objects by whether the user is an
 * MUser and, given an image URL, starts a coroutine that downloads it into the raw image.
 */
using Models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TBuildingAvatarData : MonoBehaviour
{
	public RawImage rawImage;
	public GameObject defaultAvatar;
	public GameObject myAvatar;

	private string _iconUrl;

	private IEnumerator imageLoad()
	{
		// The image stays hidden until its downloaded texture is assigned.
		rawImage.enabled = false;

		if (string.IsNullOrEmpty(_iconUrl))
		{
			yield return null;
		}

		WWW www = new WWW(_iconUrl);

		yield return www;

		rawImage.texture = www.texture;
		rawImage.enabled = true;
		www.Dispose();
	}

	internal void update(BaseUser userData)
	{
		this._iconUrl = userData.bigImageUrl;

		defaultAvatar.SetActive(userData is MUser);
		myAvatar.SetActive((userData is MUser) == false);

		if (!string.IsNullOrEmpty(_iconUrl))
			StartCoroutine(imageLoad());
	}
}
