/*
 * Calls the callback once for each bonus level id from bonusLevelFrom to bonusLevelTo inclusive,
 * and never when bonusLevelFrom is -1.
 */
using System;
using System.Xml;
using kitchenLib;
using utils;
using UnityEngine;
namespace mapLib
{
	public static class TMapHelper
	{
		public static void initBonusLevel(XmlNode mapXML, Action<int> onBonusLevel)
		{
			int from = mapXML.attrAsInt("bonusLevelFrom");
			if (from != -1) 
			{
				int to = mapXML.attrAsInt("bonusLevelTo");
				for(int i = from; i <= to; ++i)
				{
					onBonusLevel.Invoke(i);
				}
			}
		}
	}
}
