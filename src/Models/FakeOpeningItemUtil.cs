/*
 * Decides which configured items become available at a given player level. parse keeps each
 * itemOpen entry from the game XML whose id is not already in the server's "oi" list. getOpenItems
 * then returns the inventory item nodes for every kept entry whose level range contains the level,
 * and reports each matching entry id to the server. parse must run before getOpenItems, which
 * reads the list parse builds.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System;
using utils;
using LitJson;
using Engine;
using System.Xml;

using Xmls;
using Net;

namespace Models
{
	public class FakeOpeningItemUtil
	{
		private readonly GameXmlWrapper _gameXml;
		private readonly IServerFacade _serverFacade;
		private List<OpeningItem> _info;

		public FakeOpeningItemUtil (GameXmlWrapper gameXml, IServerFacade serverFacade)
		{
			_gameXml = gameXml;
			_serverFacade = serverFacade;

		}

		public void parse(JsonData data)
		{
			// Later calls are ignored, so the first data given decides the list.
			if (_info != null)
			{
				return;
			}

			_info = new List<OpeningItem>();
			// Without "oi" the list stays empty, and getOpenItems returns nothing.
			if (data.hasOwnProperty("oi"))
			{
				string[] openedItems = data.hasOwnProperty("oi") ? data["oi"].extractStringArray() : new string[0];
				XmlNodeList xmlData = _gameXml["itemOpen"].ChildNodes;

				for (int i = 0; i < xmlData.Count; i++)
				{
					XmlNode node = xmlData[i];
					string itemId = node.attrAsString("id");
					if (Array.Find<string>(openedItems, delegate(string x){return x == itemId;}) == null)
					{
						_info.Add(new OpeningItem()
						{
							id = itemId,
							items = node.attrAsString("items").Split(','),
							levelStart = node.attrAsInt("levelStart"),
							levelEnd = node.attrAsInt("levelEnd")
						});
					}
				}
			}
		}

		public List<XmlNode> getOpenItems(int level)
		{
			List<XmlNode> res = new List<XmlNode>();
			List<OpeningItem> openedInfo = new List<OpeningItem>();
			List<XmlNode> invItems = _gameXml["items"].getChildrenOfType("item");


			for (int i = 0; i < _info.Count; i++)
			{
				OpeningItem item = _info[i];
				// Both bounds are inclusive: with levelStart 5 and levelEnd 7, levels 5, 6 and 7
				// match. Item ids missing from the items XML are skipped.
				if (level >= item.levelStart && level <= item.levelEnd)
				{
					openedInfo.Add(item);
					for (int iIds = 0; iIds < item.items.Length; iIds++)
					{
						string id = item.items[iIds];
						for (int iInv = 0; iInv < invItems.Count; iInv++)
						{
							XmlNode invItem = invItems [iInv];
							if (invItem.attrAsString("id") == id)
							{
								res.Add(invItem);
								break;
							}
                        }
                    }
                }
            }

			// Matched entries stay in the list, so every call reports them to the server again.
			save(openedInfo);
			
			return res;
		}

		private void save(List<OpeningItem> openedInfo)
		{
			for (int i = 0; i < openedInfo.Count; i++)
			{
				OpeningItem item = openedInfo[i];
				_serverFacade.saveOpenedInterface(null, null, item.id);
			}
		}
	}

	public class OpeningItem
	{
		public string id;
		public string[] items;
		public int levelStart;
		public int levelEnd;
	}
}
