/*
 * Holds one security post's XML and visibility flags; update hands the flags to the customizer
 * when the post id is below the XML post count and the node exists, otherwise hides both, and
 * raises OnUpdated in either case.
 */
using System;
using System.Xml;
using Engine;
using utils;

namespace mapLib
{
	public class Post
	{
		public Action OnUpdated;
		public readonly XmlNode xml;
		private readonly int _id;
		private readonly ILog _log;
		private readonly ISecurityGuardCustomizer _customizer;

		public Post(int id, XmlNode xml, ILog log, ISecurityGuardCustomizer customizer)
		{
			_id = id;
			this.xml = xml;
			_log = log;
			_customizer = customizer;
		}

		/// <summary>
		/// A post counts as active only when both its tooltip and its clip are visible.
		/// </summary>
		public bool isActived
		{get {return isTooltipVisible && isClipVisible;}}
		public bool isTooltipVisible {get; set;}
		public bool isClipVisible   {get; set;}

		public int Id { get { return _id; } }

		public void update(int xmlPostCount, int userLevel, int userPostBlockLevel)
		{
			if (_id < xmlPostCount && xml != null)
			{
				int postLevel = int.Parse(xml.Attributes["level"].Value);
				_customizer.update(this,userLevel, userPostBlockLevel);
			}
			else
			{
				isClipVisible = false;
				isTooltipVisible = false;
			}
			WindowModelHelper.safeCall(OnUpdated);
		}

		public int GetPrice()
		{
			return xml.attrAsInt("price");
		}

		public int getLevel()
		{
			return int.Parse(xml.Attributes["level"].Value);
		}
	}
}
