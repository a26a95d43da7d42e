/*
 * Clicking the search field clears it if it still shows the searchFieldEmpty placeholder, then
 * activates the field for typing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputTextField : MonoBehaviour, IPointerClickHandler {
	public InputField inputField;
	public string searchFieldEmpty;

	public void OnPointerClick(PointerEventData eventData) {
		if (inputField.text == searchFieldEmpty) {
			inputField.text = string.Empty;
		}
		inputField.ActivateInputField();
	}
}
