/*
 * Models one reward chest: XML gives the star target and the level range, and optional server JSON
 * gives saved stars and state. update adds stars earned on levels in that range and sets state 1
 * once the target is met; complete sets state 2 and records receipt on the user. Each state change
 * goes through the condition setter, which passes the old and new values to OnChanged.
 */
using LitJson;
using System;
using System.Xml;
using Engine;
using utils;
using app;

namespace mapLib
{
	public class Chest : IObservable
	{
		public readonly int id;
		private JsonData _objChest;

		private int _starCount;
		private int _needStarCount;
		private int _starStatistic;
		private int _levelStart;
		private int _levelEnd;

		public const string field_condition = "condition";
		private int _condition;
		public readonly Models.TaskChest modelChest;

		private readonly ILog _log;

		public Chest(int id, XmlNode xml, JsonData serverObj, ILog log)
		{
			this.id = id;
			_objChest = serverObj;
			_log = log;

			modelChest = new Models.TaskChest(xml);
			_needStarCount = XmlDataAdapter.attrAsInt(xml, "need_stars");
			_levelStart = XmlDataAdapter.attrAsInt(xml, "level_start");
			_levelEnd = XmlDataAdapter.attrAsInt(xml, "level_end");

			if (_objChest != null)
			{
				_starCount = (int)_objChest["t"];
				_starStatistic = _starCount;
				condition = (int)_objChest["s"];
			}
		}

		public Action<string, object, object> OnChanged { get; set; }
		public int starCount { get { return _starCount; } }
		public int needStarCount { get { return _needStarCount; } }
		public int levelStart { get { return _levelStart; } }
		public int levelEnd { get { return _levelEnd; } }
		public int condition
		{
			get { return _condition; }
			set {
				if (_condition != value) {
					int prev = _condition;
					_condition = value;
					WindowModelHelper.safeCall(OnChanged,field_condition,prev,_condition);
				}
			}
		}

		public bool isUnlocked
		{ 
			get { return _condition == 1; } 
		}
		public bool isCompleted
		{ 
			get { return _condition == 2; } 
		}

		public void complete()
		{
			condition = 2;
			Game.instance.user.setChestReceived(id);
		}

		public void update(int userLevel, int stars)
		{
			// Stars only accumulate while under the target and within the range; with a target of
			// 10, 8 stars plus 3 earned gives 11, which unlocks the chest.
			if (_starCount < _needStarCount && userLevel >= _levelStart && userLevel <= _levelEnd)
			{
				_starCount += stars;

				if (_starCount >= _needStarCount)
				{
					condition = 1;
				}
			}


			if (userLevel >= _levelStart && userLevel <= _levelEnd)
			{
				// This running total keeps counting past the target for every level in the range.
				_starStatistic += stars;
				if (userLevel == _levelEnd)
				{
					devtodevAnalyticsSend(_starStatistic);
				}
			}
		}

		private void devtodevAnalyticsSend(int starStatistic)
		{
			_log.logWarning("NOT IMPLEMENTED");
		}
	}
}
