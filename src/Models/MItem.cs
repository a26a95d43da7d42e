/*
 * Wraps one inventory item: its code, the game XML node found in the item list or else in the
 * in-game item list, its type, and the owned count. Changes to count and check are reported
 * through OnChanged with the field name, the old value and the new value.
 */
using System;
using System.Xml;
using UnityEngine;
using Engine;

using Xmls;
using LitJson;
using utils;


namespace Models
{
	public class MItem : IObservable
	{
		public readonly int code;
		public readonly int type;
		public readonly XmlNode xml;
		private readonly GameXmlWrapper _gameXml;

		public Action<string, object, object> OnChanged{get;set;}
        
		public const string field_count = "count";

		private int _count;

		public int count
		{
			// Negative values are stored as 0, and OnChanged fires only when the stored value
			// changes, so setting -3 on a count of 0 raises nothing.
			set{ int result = value > 0 ? value : 0; if (_count != result) { int old = _count; _count = result; WindowModelHelper.safeCall(OnChanged, field_count, old, _count); } }
			get{ return _count; }
		}

		public bool isDouble
		{
			get
			{
				if (utils.XmlDataAdapter.hasOwnProperty(xml, "double"))
				{
					return xml.attrAsBool("double");
				}

				return false;
			}
		}

        public bool isTechnic
        {
            get
            {
                if (XmlDataAdapter.hasOwnProperty(xml, "isTechnic"))
                {
                    // Any nonzero value counts as true.
                    return xml.attrAsInt("isTechnic") == 0 ? false : true;
                }

                return false;
            }
        }

		public const string field_check = "check";

		private bool _check = true;

		public bool check
		{
			set{ if (_check != value) { bool old = _check; _check = value; WindowModelHelper.safeCall(OnChanged, field_check, old,  _check); } }
			get{ return _check; }
		}

		public MItem(int id, GameXmlWrapper gameXml, JsonData itemObj = null)
		{
			_gameXml = gameXml;

			this.code = id;
			this.xml = _gameXml.getItem(code);

			if (xml == null)
				xml = _gameXml.getIngameItem(code);

			if (itemObj != null && itemObj.hasOwnProperty("c")) {
				this.count = (int)itemObj ["c"];
			}

			// type stays 0 when neither lookup finds a node or when the node has no type
			// attribute.
			if (xml != null && xml.hasOwnProperty ("type")) {
				this.type = xml.attrAsInt ("type");
			}
		}

	}
}
