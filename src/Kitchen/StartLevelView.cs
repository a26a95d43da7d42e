/*
 * Builds the pre-level screen once, in Start. For each XML node the model returns, it copies the
 * hidden recipe or booster template under its parent and keeps the copy in one of three lists.
 * Premium items and boosters share the booster template. Getters expose these lists and parents,
 * and playPressed turns the checked items back into XML node arrays for the presenter. init must
 * run before Start, because everything reads the model through the presenter.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using Engine;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;

	/// <summary>
	/// Pre-level view: the star goals, the recipes (a click tries the recipe), the premium items and
	/// the boosters to pick; play starts the level with the checked ones.
	/// </summary>
	public class StartLevelView : MonoBehaviour, IWindowView
	{
		public Button buttonPlay;
		public Text goldForStar1;
		public Text goldForStar2;
		public Text goldForStar3;
		public GameObject recipesScroll;
		public GameObject premiumScroll;
		public GameObject boostersPanel;
		public RecipeItemView recipeTemplate;
		public BoosterItemView boosterTemplate;

		[Inject] private DiContainer _container;

		private IStartLevelPresenter _presenter;
		/// <summary>
		/// Filled in Start in the model's order; the lists are empty before Start runs.
		/// </summary>
		private readonly List<RecipeItemView> _recipes = new List<RecipeItemView>();
		private readonly List<BoosterItemView> _premium = new List<BoosterItemView>();
		private readonly List<BoosterItemView> _boosters = new List<BoosterItemView>();

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (IStartLevelPresenter)presenter;
		}

		/// <summary>
		/// Runs a frame after opening, once the caller has handed over the level data.
		/// </summary>
		void Start()
		{
			var model = _presenter.model;
			goldForStar1.text = model.goldForStar1;
			goldForStar2.text = model.goldForStar2;
			goldForStar3.text = model.goldForStar3;
			// The templates are hidden so that only the copies show; copy activates each copy.
			recipeTemplate.gameObject.SetActive(false);
			boosterTemplate.gameObject.SetActive(false);
			foreach (var node in model.getRecipes())
			{
				var item = copy(recipeTemplate, recipesScroll);
				item.setData(node);
				// The handler receives the clicked item, and that item's xmlData goes to
				// tryRecipePressed.
				item.OnClick = recipe => _presenter.tryRecipePressed(recipe.xmlData);
				_recipes.Add(item);
			}
			fill(_premium, model.getPremiumItems(), premiumScroll);
			fill(_boosters, model.getBoosters(), boostersPanel);
		}

		void fill(List<BoosterItemView> list, List<XmlNode> nodes, GameObject parent)
		{
			foreach (var node in nodes)
			{
				var item = copy(boosterTemplate, parent);
				item.setData(node);
				list.Add(item);
			}
		}

		T copy<T>(T template, GameObject parent) where T : Component
		{
			// Instantiating through the container means injection runs on the copy as well.
			var item = _container.InstantiatePrefab(template.gameObject, parent.transform).GetComponent<T>();
			item.gameObject.SetActive(true);
			return item;
		}

		public bool isBonusLevel
		{
			get { return _presenter.model.startKitchenData.location.isBonusLevel; }
		}

		public List<BoosterItemView> getBoosterItems
		{
			get { return _boosters; }
		}

		public List<RecipeItemView> getRecipeItems
		{
			get { return _recipes; }
		}

		public GameObject getRecipesScrollGameObject
		{
			get { return recipesScroll; }
		}

		public GameObject getPremiumScrollGameObject
		{
			get { return premiumScroll; }
		}

		public int getPremiumItemsTotalCount
		{
			get { return _premium.Count; }
		}

		public int getPremiumItemsSelectedCount
		{
			// Counts the checked premium items; for example, 3 shown with 1 checked gives 1.
			get { return _premium.Count(item => item.isChecked); }
		}

		public void playPressed()
		{
			_presenter.playPressed(checkedNodes(_boosters), checkedNodes(_premium));
		}

		static XmlNode[] checkedNodes(List<BoosterItemView> items)
		{
			// Example: boosters A, B and C with only B checked give [B.xmlData]; with none checked
			// the array is empty.
			return items.Where(item => item.isChecked).Select(item => item.xmlData).ToArray();
		}

		public void shopPressed()
		{
			_presenter.shopPressed();
		}

		public void invitePressed()
		{
			_presenter.invitePressed();
		}

		public void connectPressed()
		{
			_presenter.connectPressed();
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
