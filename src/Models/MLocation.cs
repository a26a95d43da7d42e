/*
 * Models one map location: its XML node, the gold thresholds for one to three stars, and the
 * player's gold and stars. For bonus levels it also keeps an activation time from server data. The
 * factory at the end lets Zenject build locations, with the game XML injected.
 */
using System.Xml;
using UnityEngine;
using Zenject;
using System;
using utils;
using LitJson;
using Engine;

namespace Models
{
    public class MLocation
    {
        public readonly int code;
        public readonly int goldForStar1;
        public readonly int goldForStar2;
        public readonly int goldForStar3;
        public readonly XmlNode xml;

        private readonly bool _isBonusLevel;
        private Xmls.GameXmlWrapper _gameXml;

        public int gold;
        public int stars;
        public long activedDate; // for bonus levels

        public MLocation(int code, JsonData data, bool isBonusLevel, Xmls.GameXmlWrapper gameXml)
        {
			this._isBonusLevel = isBonusLevel;
			this._gameXml = gameXml;

			this.code = code;
			xml = _gameXml.getLocation(code.ToString(), isBonusLevel);
			if (xml == null)
			{
				// An unknown code falls back to the node of location "0" of the same kind.
				xml = _gameXml.getLocation("0", isBonusLevel);
			}

			update(data);

			goldForStar1 = xml.attrAsInt("star1");
			goldForStar2 = xml.attrAsInt("star2");
			goldForStar3 = xml.attrAsInt("star3");
        }

        public void update(JsonData data)
        {
            // Null data keeps the current values.
            if (data != null)
            {
                gold = (int)data["g"];
                stars = (int)data["s"];
                activedDate = _isBonusLevel ? data["t"].toLong() : 0;
            }
        }

        public int getStars()
        {
            return stars;
        }

        public int[] getGoldForStars()
        {
            // Returns only the first two thresholds.
            return new int[]
            {
                goldForStar1, goldForStar2
            };
        }

        public int getStarsByGold(int value = -1)
        {
            int result = 0;
            // A negative or omitted value uses the stored gold. Example: with thresholds 100, 200
            // and 300, gold 250 passes the first two checks and returns 2, while gold 50 returns
            // 0.
            int goldForCalc = value >= 0 ? value : gold;
            if(goldForStar1 <= goldForCalc)
                result = 1;
            if(goldForStar2 <= goldForCalc)
                result = 2;
            if (goldForStar3 <= goldForCalc)
                result = 3;

            return result;
        }
    }

    public class MLocationFactory : Factory<int, JsonData, Boolean, MLocation>
    { }
}
