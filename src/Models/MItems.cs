/*
 * Holds the player's items, built from a JSON object whose keys are item codes, and looks items up
 * by code or by type. find and add can grow the list as a side effect.
 */
using LitJson;
using System.Collections.Generic;
using Engine;

using Xmls;
using System.Collections;

namespace Models
{
	public class MItems
	{
		public readonly List<MItem> items;
		private readonly GameXmlWrapper _gameXml;

		public MItems(JsonData data, GameXmlWrapper gameXml)
		{
			_gameXml = gameXml;

			items = new List<MItem> ();
			// Every key must parse as an int or int.Parse throws.
			ICollection keys = ((IDictionary)data).Keys;

			foreach (string key in keys)
            {
				JsonData itemObj = data[key];
                
				items.Add(new MItem(int.Parse(key), _gameXml, itemObj));
			}

		}

		public MItem getItem(int id)
		{
			return items.Find( delegate(MItem x){ return x.code == id; } );
		}

		public MItem find(int itemCode)
		{
			MItem result = null;
			for (int i = 0; i < items.Count; i++) 
			{
				MItem item = items [i];
				// Example: items of that type with codes 12 (count 1), 15 (count 0) and 14 (count
				// 2) return 14, the highest code still owned.
				if (item.type == itemCode && item.count > 0)
				{
					if (result == null || item.code > result.code)
					{
						result = item;
					}
				}
			}

			if (result != null)
			{
				return result;
			}
			
			MItem item1 = getItem(itemCode);
			if (item1 != null)
			{
				return item1;
			}

			// A fresh item with count 0; it joins the list only when the game XML knows its code.
			MItem gemItem = getNewItem(itemCode);
			if (gemItem.xml != null)
			{
				items.Add(gemItem);
			}

			return gemItem;
		}

		/*
		 * Adds new items into exist list
		 * */
		public void add(List<MItem> newItems)
		{
			for (int i = 0; i < newItems.Count; i++)
			{
				MItem newItem = newItems[i];
				// A match found through find can be an item of that type with a different code; in
				// that case the new item is appended rather than merged.
				MItem item = getItem(newItem.code) ?? find(newItem.code);
				if (item != null && item.code == newItem.code)
				{
					item.count += newItem.count;
				} 
				else 
				{
					items.Add (newItem);
				}
			}
		}

		private MItem getNewItem(int id)
		{
			return new MItem(id, _gameXml, null);
		}
	}
}
