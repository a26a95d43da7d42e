/*
 * Recipe panel for the dish TKitchen is currently working on. It shows the dish's localized name
 * and picture, then rebuilds rows of RecipeItem prefabs that break the dish into ingredients. show
 * clears the old rows via remove and calls showSubRecipe, which walks the dish's prod recipes
 * through the game XML item list. showSubRecipe adds one row per dish that has a recipe, deeper
 * ingredients first.
 */
using kitchenLib;
using kitchenLib.uiLib;
using System.Collections.Generic;
using System.Xml;
using Engine.Localization;
using app;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using utils;

public class TFoodName : MonoBehaviour {
	[Inject] ILocalization _localization;
	[Inject] ILibrary _library;

	[SerializeField] private Transform _receipesContainer;
    [SerializeField] private List<RecipeItem> _receipeItemPrefabs;
	[SerializeField] private Image _receipeResultImage;
	[SerializeField] private Text _receipeName;

	/// <summary>
	/// Rows created by this panel; remove destroys them and clears the list.
	/// </summary>
	private List<RecipeItem> _receipeItems = new List<RecipeItem>();
	private XmlNode _lastFood;
	private XmlNode _cachedKitchenCurrentFood;

	private const int MAX_RECIPES_COUNT = 2;

	public Transform ReceipesContainer {
		get { return _receipesContainer; }
	}

	void remove() {
		_receipeName.transform.parent.gameObject.SetActive(false);
		_receipeResultImage.gameObject.SetActive(false);
		for(int i=0; i<_receipeItems.Count; ++i)
			Destroy(_receipeItems[i].gameObject);
		_receipeItems.Clear();
	}

	public void show() {
		_cachedKitchenCurrentFood = TKitchen.instance.currentFood;

		// Checked before remove(), so the same dish again keeps the panel as it is.
		if(_cachedKitchenCurrentFood != null && _lastFood == _cachedKitchenCurrentFood)
			return;

		remove();

		if(_cachedKitchenCurrentFood == null) {
			_lastFood = null;
			return;
		}

		// The key is "ITEMS_PROD_ID_" plus the food's id attribute, and the localized text is also
		// assigned to this GameObject's name.
		_receipeName.text =name = _localization["ITEMS_PROD_ID_"+_cachedKitchenCurrentFood.attrAsInt("id", false)];
		_receipeName.transform.parent.gameObject.SetActive(true);
		_receipeResultImage.sprite = _library.createObject<Sprite>(_cachedKitchenCurrentFood.attrAsString("pic"));	
		_receipeResultImage.gameObject.SetActive(true);

		_lastFood = _cachedKitchenCurrentFood;

		showSubRecipe(_lastFood);
	}

	private void showSubRecipe(XmlNode foodNode) {
		RecipeItem receipeItemToCreate = null;
		// Any prod of foodNode that has its own prod recipes is expanded first, so its row is
		// added before this node's row.
		if(_cachedKitchenCurrentFood["recipes"] != null && _cachedKitchenCurrentFood["recipes"].countChildrenOfType("prod") > 0) {
			foreach (var food in foodNode["recipes"].getChildrenOfType("prod")) {
				var nextIteraionFood = app.Game.instance.gameXML["items"].findChild((x) => {
                	return x.attrAsInt("id", false) == food.attrAsInt("id", false);
            	});


            	if(nextIteraionFood != null && nextIteraionFood["recipes"] != null && nextIteraionFood["recipes"].countChildrenOfType("prod") > 0)
            		showSubRecipe(nextIteraionFood);
			}
		}

		// A dish without recipes gets prefab 0, with its icon as both the ingredient and the
		// result.
		if(_cachedKitchenCurrentFood["recipes"] == null) {
			receipeItemToCreate = Instantiate(_receipeItemPrefabs[0].gameObject, ReceipesContainer).GetComponent<RecipeItem>();
			var icon = ItemIcon.getIcon(_library.createObject<Sprite>(TKitchen.instance.currentFood.attrAsString("pic")));
			receipeItemToCreate.setRecipeItem(new List<Sprite>(){icon}, icon);
			_receipeItems.Add(receipeItemToCreate);
			return;
		}


		// The prefab is picked by ingredient count: two prod children select
		// _receipeItemPrefabs[2].
		receipeItemToCreate = Instantiate(_receipeItemPrefabs[foodNode["recipes"].countChildrenOfType("prod")].gameObject, ReceipesContainer).GetComponent<RecipeItem>();
		var sprites = new List<Sprite>();
		var prodList = foodNode["recipes"].getChildrenOfType("prod");

		for(int i=0; i<prodList.Count; i++) {
			var node = app.Game.instance.gameXML["items"].findChild((x) => {
                	return x.attrAsInt("id", false) == prodList[i].attrAsInt("id", false);
            	});

            var icon = _library.createObject<Sprite>(node.attrAsString("pic"));
            sprites.Add(icon);
		}

		var currentNodeIcon = _library.createObject<Sprite>(foodNode.attrAsString("pic"));
		
		if(prodList.Count == 0) {
			sprites.Add(_library.createObject<Sprite>(foodNode.attrAsString("pic")));
			receipeItemToCreate.setRecipeItem(sprites, currentNodeIcon);
		}
		else {
			// The combine icon comes from the first item child of the recipes, looked up in the
			// user's items; with location id 10 and user level 10 it comes from usePremiumTech
			// instead.
			var itemIcon = app.Game.instance.user.items.find(foodNode["recipes"].getChildrenOfType("item")[0].attrAsInt("id", false)).xml;
			if(TKitchen.instance != null && TKitchen.instance.loc.id==10 && app.Game.instance.user.level==10)
				itemIcon = TKitchen.instance.usePremiumTech(foodNode["recipes"].getChildrenOfType("item")[0].attrAsInt("id", false)).xml;
			var icon = _library.createObject<Sprite>(itemIcon.attrAsString("pic"));
			receipeItemToCreate.setRecipeItem(sprites, currentNodeIcon, icon);
		}

		_receipeItems.Add(receipeItemToCreate);

		// From the third row on, the row at index 2 has its separator hidden; e.g. adding a third
		// row makes the count 3, which is above 2.
		if(_receipeItems.Count > MAX_RECIPES_COUNT) {
			_receipeItems[MAX_RECIPES_COUNT].hideSeparartor();
		}
	}
}
