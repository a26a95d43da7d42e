using UnityEngine;
using System;
using System.Xml;

using LitJson;

using utils;

namespace Server
{
	public class SBonusLevelProgress : SBaseProgress
	{
		protected const int ALLOWED_TIME_DIFF_ON_START = 10;
		protected const int ALLOWED_TIME_DIFF_ON_COMPLETE = 3600;

		/// <summary>
		/// Each level gets its own entry in the bonus map, keyed by prefix plus id (level 7 becomes
		/// "i7"), with fields s (star record), g (gold record) and t (expiry).
		/// </summary>
		public static string ID_KEY_PREFIX = "i";
		public static string KEY_STAR_RECORD = "s";
		public static string KEY_GOLD_RECORD = "g";
		public static string KEY_EXPIRED_TIME = "t";

		private int keysOnLevel;

		public SBonusLevelProgress()
		{
		
		}

		/// <summary>
		/// Creates an entry only when none exists. An existing entry keeps its expiry, so calling
		/// this again never extends it.
		/// </summary>
		public void checkAccessToLevel (int levelId, bool v)
		{
			JsonData bonusInfo = getBonusMap ();
			// A stored array, such as an empty one, is replaced by an empty object, and any array
			// content is dropped.
			if(bonusInfo.IsArray) {
				bonusInfo = new JsonData ();
				bonusInfo.SetJsonType (JsonType.Object);
			}
			string idKey = ID_KEY_PREFIX + levelId.ToString ();
			if(!bonusInfo.hasOwnProperty(idKey)) {
			
				//в описании бонуса читаем, с какого уровня он открывается (bonuslevels.xml openingLevel)
				int open = LocalServer.instance.gameXML["bonusLevels"].findChild(x => x.attrAsInt("id") == levelId).attrAsInt("openingLevel");
				
				
				//парсим сколько времени он будет открыт    bonuslevels.xml->activedTime (в секундах)
				int activeTime = LocalServer.instance.gameXML["bonusLevels"].findChild(x => x.attrAsInt("id") == levelId).attrAsInt("activedTime");
				
				//если уровень открытия бонуса ниже последнего пройденного уровня
				int lastLevel = getLastLevel ();


				// Strict comparison. With openingLevel 10 and last level 10 no entry is made,
				// while last level 11 makes one.
				if (open < lastLevel)
				{

					//юникс тайм
					int expiredTime = LocalServer.instance.unixTime + activeTime;
					
					bonusInfo[idKey] = new JsonData();
					bonusInfo[idKey][KEY_GOLD_RECORD] = 0;
					bonusInfo[idKey][KEY_EXPIRED_TIME] = expiredTime;
					bonusInfo[idKey][KEY_STAR_RECORD] = 0;
					
					setBonusMap(bonusInfo);
				} 	

			} 
		}
		
		/// <summary>
		/// Сколько ключей было получено за прохождение уровня
		/// </summary>
		public void setPassLevelKeys(int a)
		{
			keysOnLevel = a;
		}
		
		public int getPassLevelKeys()
		{
			return keysOnLevel;
		}
		
		/// <summary>
		/// Тут обновляем информацию о бонусном уровне в прогрессе пользователя
		/// На основе этой информации в свою очередь можно будет высчитать количкество заработанных звёзд за бонусный уровень
		/// </summary>
		/// <returns>The update.</returns>
		/// <param name="levelId">Level identifier.</param>
		/// <param name="gold">Gold.</param>
		public XmlNode update (int levelId, int gold, bool statusPassedLevel)
		{
			XmlNode blevel = LocalServer.instance.gameXML["bonusLevels"].findChild(x => x.attrAsInt("id") == levelId);
			
			// A failed run scores 0 stars. That means no keys and a lookup of the "bonus0" node.
			if(statusPassedLevel) {
				setPassLevelStars (LocalServer.instance.progress.calculateStartsCount (blevel, gold));
			} else {
				setPassLevelStars(0);
			} 
			
			JsonData blevels = getBonusMap ();
			
			string idKey = ID_KEY_PREFIX + levelId.ToString();
			// Stars are already set at this point. A level with no entry gets no record update and
			// no bonus.
			if (blevels == null || !blevels.hasOwnProperty(idKey)) {
				return null;
			}
			
			int starsCount = getPassLevelStars ();
			
			
			//сравниваем полученные звёзды с рекордом предыдущего прохождения, за разницу начисляются ключи
			
			
			if (!blevels [idKey].hasOwnProperty (KEY_STAR_RECORD)) {
				// Entries that lack a star record count as 0.
				blevels [idKey] [KEY_STAR_RECORD] = 0;
			}
			
			// Keys are the improvement over the record. Record 1 and 3 stars now gives 2 keys;
			// record 3 and 2 stars now gives none.
			if (starsCount > (int)blevels [idKey] [KEY_STAR_RECORD]) {
				int record = starsCount - (int)blevels [idKey] [KEY_STAR_RECORD];
				setPassLevelKeys (record);
			}
			
			// Both records only ever rise.
			blevels [idKey] [KEY_GOLD_RECORD] = Math.Max ((int)blevels [idKey] [KEY_GOLD_RECORD], gold);
			blevels [idKey] [KEY_STAR_RECORD] = Math.Max ((int)blevels [idKey] [KEY_STAR_RECORD], starsCount);
			
			setBonusMap (blevels);

			//смотрим бонусы в бонусном левеле (нода из файла бонусных левелов по ключу: "bonus" + количество звёзд)

			XmlElement bonus = blevel ["bonus" + starsCount];
			
			return bonus;
		}
	}
}
