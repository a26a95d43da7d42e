/*
 * One row of the language picker. updateView shows the flag whose name appears in the language
 * type and remembers that type for langPressed. It puts the title on the buttons and shows exactly
 * one button chosen by index. Indexes outside 0–11 show no button. A press passes the stored type
 * to OnLangClicked.
 */
using System;
using utils;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace Kitchen
{
	public class LangItemView : MonoBehaviour
	{
        public Button[] buttons;
		public Image[] flags;

		private string _lang;
        

		public Action<string> OnLangClicked;

		public void langPressed()
		{
			if (OnLangClicked != null)
			{
				OnLangClicked(_lang);
			}

		}

        public void updateView(string type, string id, int index, string title)
        {
            for (var i = 0; i < flags.Length; i++)
            {
                // This is a substring test, so a type "en_US" matches a flag named "en". If no
                // flag matches, _lang keeps its previous value.
                if (type.Contains(flags[i].name))
                {
                    flags[i].enabled = true;
                    _lang = type;
                    Debug.Log("lang >> " + type + " type " + flags[i].name + "  index " + index);
                }
                else
                {
                    flags[i].enabled = false;
                }
            }

            // At least three buttons are needed. Each button is activated first because
            // GetComponentInChildren skips inactive objects by default, and it is hidden again
            // afterwards.
            for (var i = 0; i < 3; i++)
            {
                buttons[i].gameObject.SetActive(true);
                
                buttons[i].gameObject.transform.GetComponentInChildren<Text>().text = title;
                buttons[i].gameObject.SetActive(false);
            }

            // The button follows (index % 6) / 2. For example, 8 gives 2 / 2 = 1, the second
            // button, and 10 gives 4 / 2 = 2, the third.
            switch (index)
            {
                case 0:
                case 1:
                case 6:
                case 7:
                    buttons[0].gameObject.SetActive(true);
                    break;
                case 2:
                case 3:
                case 8:
                case 9:
                    buttons[1].gameObject.SetActive(true);
                    break;
                case 4:
                case 5:
                case 10:
                case 11:
                    buttons[2].gameObject.SetActive(true);
                    break;
            }
        }
	}
}
