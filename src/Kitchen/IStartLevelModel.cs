/*
 * Model contract of the pre-level window: the level and its start data, the gold texts for three
 * stars, Facebook state, and the recipe, premium and booster XML lists.
 */
namespace Kitchen
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using Engine;

	public interface IStartLevelModel : IWindowModel
	{
		int level { get; }
		StartKitchenData startKitchenData { get; }
		string goldForStar1 { get; }
		string goldForStar2 { get; }
		string goldForStar3 { get; }
		bool isFbConnected { get; }
		List<XmlNode> getRecipes();
		List<XmlNode> getPremiumItems();
		List<XmlNode> getBoosters();
		void fbLogin(Action<bool> callback);
		/// <summary>
		/// Takes the chosen boosters and premium items as arrays; StartLevelView passes only the
		/// checked ones.
		/// </summary>
		void play(XmlNode[] boosters, XmlNode[] premium);
		void shop();
		void invite();
		void tryRecipe(XmlNode model);
		void buyPremiumFood(XmlNode model);
		void challengeFriend(string uid);
		void close();
	}
}
