/*
 * Holds the state behind the friends' gift window: it receives a character model, resolves reward
 * icons, and on close asks the server to claim the reward and credits it locally. setData stores
 * the model and raises OnChanged with the key "characterModel" so the presenter can fill the view.
 * close sends the claim request first and then closes the window. completeHandler runs when the
 * server answers and adds each reward to the shared Game.instance.user. The server facade and
 * library arrive by field injection after construction, so getImage and close must not run inside
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Engine;
using Engine.Localization;
using Kitchen;
using UnityEngine;
using app;
using kitchenLib;
using kitchenLib.uiLib;
using LitJson;
using ResourceManagement;
using UnityEngine.UI;
using Object = System.Object;
using Zenject;
using Net;
using Models;
using utils;

namespace Kitchen
{
	public class GiftFromFriendsModel : IGiftFromFriendsModel
	{
		public string error { get; private set; }
		public Action<string, object, object> OnChanged { get; set; }
		
		private readonly IUIManager _uiManager;
		[Inject]
		private readonly IServerFacade _serverFacade;
		[Inject]
		private readonly ILibrary _library;
		
		private MCharacter _model;
		
		public GiftFromFriendsModel(IUIManager uiManager, ILocalization localization)
		{
			_uiManager = uiManager;
		}
		
		public void init()
		{
		}

		public void setData(MCharacter model)
		{
			_model = model;
			WindowModelHelper.safeCall(OnChanged, "characterModel", null, model);
		}

		/// <summary>
		/// Keys starting with "hd" first try the HD sprite; if none is found the prefix is
		/// stripped, so "hdgold" falls back to the plain "gold" case. Keys "900" and "999" map to
		/// fixed sprite names. Any other key is looked up as an id among the prod children of the
		/// items XML, then among all its children, and that node's pic attribute names the sprite.
		/// </summary>
		public Sprite getImage(string idKey)
		{
            Sprite result = new Sprite();
            if (idKey.StartsWith("hd"))
            {
                result = ItemIcon.getIcon(ItemIcon.GetSpriteForHDSavely(_library, idKey));
                if (result != null)
                    return result;

                idKey = idKey.Substring(2);
            }
			switch (idKey)
			{
				case "money" :
					result = ItemIcon.getIcon(_library.createObject<Sprite>(idKey));

                    break;
				case "gold":
					result = ItemIcon.getIcon(_library.createObject<Sprite>(idKey));
                    break;
                case "900":
					result = ItemIcon.getIcon(_library.createObject<Sprite>("30900"));
                    break;
                case "999":
					result = ItemIcon.getIcon(_library.createObject<Sprite>("picEnergy"));

                    break;
				default:
					List<XmlNode> items = (List<XmlNode>)app.Game.instance.gameXML["items"].getChildrenOfType("prod");
                    XmlNode item = items.Find(x => x.attrAsString("id") == idKey);
                    if (item != null)
                        result = ItemIcon.getIcon(_library.createObject<Sprite>(item.attrAsString("pic")));
                    else
                    {
                        XmlNode staticItem = app.Game.instance.gameXML["items"].findChild(x => x.attrAsString("id") == idKey);
                        result = ItemIcon.getIcon(_library.createObject<Sprite>(staticItem.attrAsString("pic")));
                    }
					break;
			}

			return result;
		}
		
		/// <summary>
		/// Both buttons claim the reward; isCanceled only changes the result string passed to
		/// closeWindow.
		/// </summary>
		public void close(bool isCanceled)
		{
			getRewardButtonHandler();
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
		}
		
		private void getRewardButtonHandler()
		{
			_serverFacade.getChiefReward(completeHandler, null, _model.id);
		}
		
		/// <summary>
		/// Reward keys here mirror getImage: "999" adds energy and "900" adds star keys. Any other
		/// non-currency key must be a numeric item id, since Convert.ToInt32 throws on other text.
		/// </summary>
		private void completeHandler(Object data)
		{
			_model.free();
			foreach (KeyValuePair<string, int> item in _model.rewardItems)
			{
				switch (item.Key)
				{
					case "money" :
						Game.instance.user.money += item.Value;
						break;
					case "gold" :
						Game.instance.user.gold += item.Value;
						break;
					case "999":
						Game.instance.user.energy += item.Value;
				        break;
					case "900":
						Game.instance.user.starKeys += item.Value;
				        break;
					default :
						Game.instance.user.items.find(Convert.ToInt32(item.Key)).count += item.Value;
						break;
				}
			}
			
		}
		
		public void destroy()
		{
		}
	}
}
