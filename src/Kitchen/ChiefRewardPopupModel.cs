namespace Kitchen
{
	using System;
	using System.Collections.Generic;
	using app;
	using Engine;
	using Models;
	using UnityEngine;
	using utils;
	using Xmls;

	/// <summary>
	/// Ad and offerwall reward popup: shows the reward (an MCharacter built from the reward data)
	/// and credits it to the player when closed.
	/// </summary>
	public class ChiefRewardPopupModel : IChiefRewardPopupModel
	{
		private readonly IUIManager _uiManager;
		private readonly ILibrary _library;
		private readonly GameXmlWrapper _gameXML;

		public MCharacter reward { get; private set; }

		public Action<string, object, object> OnChanged { get; set; }

		public ChiefRewardPopupModel(IUIManager uiManager, ILibrary library, GameXmlWrapper gameXML)
		{
			_uiManager = uiManager;
			_library = library;
			_gameXML = gameXML;
		}

		public void init() { }

		public void destroy() { }

		public void setData(MCharacter model)
		{
			MCharacter old = reward;
			reward = model;
			WindowModelHelper.safeCall(OnChanged, "reward", old, model);
		}

		/// <summary>
		/// Currency, keys (900) and energy (999) have their own pictures; other ids are items.
		/// </summary>
		public Sprite getImage(string idKey)
		{
			switch (idKey)
			{
				case "money":
				case "gold":
					return _library.createObject<Sprite>(idKey);
				case "900":
					return _library.createObject<Sprite>("30900");
				case "999":
					return _library.createObject<Sprite>("picEnergy");
				default:
					return _library.createObject<Sprite>(_gameXML.getItem(int.Parse(idKey)).attrAsString("pic"));
			}
		}

		public void close()
		{
			IMUser user = Game.instance.user;
			foreach (KeyValuePair<string, int> item in reward.rewardItems)
			{
				switch (item.Key)
				{
					case "money":
						user.money += item.Value;
						break;
					case "gold":
						user.gold += item.Value;
						break;
					case "999":
						user.energy += item.Value;
						break;
					case "900":
						user.starKeys += item.Value;
						break;
					default:
						user.items.find(int.Parse(item.Key)).count += item.Value;
						break;
				}
			}
			_uiManager.closeWindow(this);
		}
	}
}
