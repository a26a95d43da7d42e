/*
 * Keeps a map's chests in a list indexed by chest id, sized to the number of XML chest nodes and
 * filled one at a time by addChest. Each chest is built from a clone of its XML node and the
 * user's saved progress at the same index. updateChests passes level and star results to every
 * chest created so far. init must run before addChest.
 */
using System.Collections.Generic;
using System.Xml;
using Engine;
using LitJson;
using Models;
using utils;


namespace mapLib
{
	public class Chests : IChests
	{
		private readonly ChestFactory _chestFactory;

		private IMUser _user;

		private List<Chest> _chests;

		private int _xmlChestCount;
		private readonly ILog _log;

		public Chests(ChestFactory chestFactory, ILog log)
		{
			_chestFactory = chestFactory;
			_log = log;
		}

		private XmlNode _xml;
		public XmlNode xml
		{
			get { return _xml;}
		}

		public void init(XmlNode xml, IMUser user)
		{
			_xml = xml;
			_xmlChestCount = xml.ChildNodes.Count;
			_user = user;
		}

		public int length {get { return _chests != null ? _chests.Count : 0; }}
		public int xmlChestCount { get { return _xmlChestCount; } }

		public void addChest(int chestId)
		{
			if (_chests == null)
			{
				_chests = new List<Chest> ();
				for (int i = 0; i < _xmlChestCount; i++)
				{
					_chests.Add(null);
				}
			}

			Chest c = _chestFactory.Create(chestId,getChestXml(chestId), getChestProgress(chestId));
			// Indexing by id requires ids below the XML chest count, or the assignment throws.
			_chests[chestId] = c; 
		}

		private JsonData getChestProgress(int chestId)
		{
			// Ids past the end of the user's saved chest data get null, so the chest starts with
			// no saved progress.
			return chestId < _user.chest.Count ?  _user.chest[chestId] : null;
		}

		public XmlNode getChestXml(int chest)
		{
			if (chest >= _xmlChestCount)
			{
				return null;
			}


			return XmlDataAdapter.findChild (_xml, x => {
				return x.attrAsInt ("id") == chest;
			}).Clone();
		}

		public void updateChests(int userLevel, int stars)
		{
			int length = this.length;
			for(int i = 0; i < length; i++)
			{
				var chest = _chests[i];
				if (chest != null)
				{
					_chests[i].update(userLevel,stars);
				}
			}
		}

		public int getChestCondition(int id)
		{
			if (id < _chests.Count)
			{
				return _chests[id] != null ? _chests[id].condition : 0;
			}
			return 0;
		}
		public Chest getChest(int id)
		{
			if (id < _chests.Count)
			{
				return _chests[id];
			}
			return null;
		}
	}
}
