/*
 * One recipe row: ingredient images, an optional combine icon, the resulting dish and a separator.
 */
using System.Collections.Generic;
using kitchenLib;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class RecipeItem : MonoBehaviour {

	[SerializeField] private List<Image> _foodIngridients;
	[SerializeField] private Image _foodCombine;
	[SerializeField] private Image _resultDish;
	[SerializeField] private Image _separator;

	public void setRecipeItem(List<Sprite> foodIngridients, Sprite resultDish, Sprite foodCombine = null) {
		// Loops over the row's own slots, so the list passed in needs at least that many sprites;
		// a null foodCombine keeps the current combine image.
		for(int i=0; i<_foodIngridients.Count; i++)
			_foodIngridients[i].sprite = foodIngridients[i];

		if(foodCombine != null)
			_foodCombine.sprite = foodCombine;

		_resultDish.sprite = resultDish;
	}

	public void hideSeparartor() {
		_separator.gameObject.SetActive(false);
	}
}
