/*
 * Holds a floor index, -1 until assigned, an OnChanged notifier and an injected log; setData only
 * writes a warning to that log.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Models;
using UnityEngine.EventSystems;
using Zenject;
using Engine;

namespace mapLib
{
	public class TBuildingAvatar
	{
		public const string field_OnImageLoaded = "OnImageLoaded";
		[Inject]
		private Engine.ILog _log;

		public int _floor = -1;
		public Action<string, object, object> OnChanged { get; set;}

		public void setData(IMUser user, Action onLoadCallback)
		{
			_log.logWarning("NOT IMPLEMENTED");
		}
	}
}
