/*
 * Hero picker panel that shows one hero image chosen by a one-based id and forwards selection to
 * OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace shop
{
	public class ChoiceHeroPanel : MonoBehaviour
	{
		public Action OnClick;

		[SerializeField]
		public Image[] clipHero;

		public void goToAndStop( uint id )
		{
			// An id of 1 shows clipHero[0]; an id of 0 or one past the array length hides every
			// image.
			for (uint i = 0; i < clipHero.Length; i++)
            {
				clipHero[ i ].gameObject.SetActive(i+1 == id);
            }
		}

		public void selectHeroWindow()
		{
			if(OnClick != null)
            {
				OnClick();
            }
		}
	}
}
