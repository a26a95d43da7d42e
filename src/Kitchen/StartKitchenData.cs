/*
 * Parameters for one kitchen or shop run; MainGameView reads map or mapId to pick the level prefab
 * and isShop to choose between the shop and the kitchen.
 */
using Engine;
using kitchenLib;
using mapLib;
using System;
using utils;

namespace Kitchen {
	public class StartKitchenData {
		public TMap map;
		public TLocation location;
		public System.Xml.XmlNode tryRecipe;
		public System.Xml.XmlNode[] boosters;
		public System.Xml.XmlNode[] premium;
		public Action<KitchenResult> kitchenCallback;
		public bool isShop;
		public int shopAfterLocID=-1;
		public int mapId;
		public bool check1010;
		public bool replay;
		public bool afterLoose;
	}
}
