using UnityEngine;
using UnityEngine.UI;

namespace itemsLib
{

	public class CoockingProgressBar : MonoBehaviour {

		public GameObject fone1;
		public GameObject fone2;

		public GameObject fone1ForBlinking;	//фон для мигания. Надо потому, что он показывается только на последних процентах, и если фон1 в проссцесе мигания выключить, то будет заметлвно выключение

		public GameObject fireIcon;

		public Image coockingProgress;	
		public Image fireProgress;	

		/// <summary>
		/// percent runs from 0 to 100. The first bar fills the cooking image. The second keeps
		/// cooking full and fills the fire image.
		/// </summary>
		public void setProgress(float percent, bool firstBar)//firstBar - первый прогресс или второй
		{
			if (firstBar)
			{
				coockingProgress.fillAmount = percent / 100.0f;

				fireProgress.gameObject.SetActive(false);
				fireIcon.SetActive(false);
				fone1.SetActive(true);
				fone2.SetActive(false);

				fone1ForBlinking.SetActive(false);
			}
			else
			{
				coockingProgress.fillAmount = 1.0f;
				fireProgress.fillAmount = percent / 100.0f;

				fireProgress.gameObject.SetActive(true);
				fireIcon.SetActive (true);
				fone1.SetActive(false);
				fone2.SetActive(true);

				// Above 90% each call flips the overlay, so repeated calls make it blink; one
				// on/off cycle takes two calls.
				if (percent > 90)
					fone1ForBlinking.SetActive(!fone1ForBlinking.activeSelf);
			}
		}

    }
}
