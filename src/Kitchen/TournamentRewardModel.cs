namespace Kitchen
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using app;
	using Engine;
	using kitchenLib.uiLib;
	using LitJson;
	using LogSupport.helpers;
	using Net;
	using UnityEngine;
	using utils;
	using Xmls;
	using Zenject;

	/// <summary>
	/// Tournament reward: the reward a message hands over, shown from the tour data's reward of that
	/// id; Get asks the server for it and adds what the server grants ("d") to the user.
	/// </summary>
	public class TournamentRewardModel : ITournamentRewardModel
	{
		private readonly IUIManager _uiManager;
		[Inject]
		private readonly IServerFacade _serverFacade;
		[Inject]
		private readonly ILibrary _library;
		[Inject]
		private readonly TournamentXmlWrapper _tourXML;

		public TournamentRewardModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public int reward { get; private set; }

		/// <summary>
		/// An id the tour data does not hold shows no items.
		/// </summary>
		public void setData(int reward)
		{
			this.reward = reward;
			XmlNode node = _tourXML.getRewards().Find(x => x.attrAsInt("id") == reward);
			WindowModelHelper.safeCall(OnChanged, "reward", null, node != null ? node.getChildrenOfType("item") : new List<XmlNode>());
		}

		public Sprite getImage(string idKey)
		{
			return ItemIcon.GetSpriteForHDSavely(_library, idKey);
		}

		public void getReward()
		{
			_serverFacade.getTournamentReward(data => ResourcesAccruingHelper.updateUserResources((JsonData)data), null, reward);
			close();
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
