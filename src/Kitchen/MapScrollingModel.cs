namespace Kitchen
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using Engine;
	using mapLib;
	using Xmls;

	/// <summary>
	/// The map chapters (game.xml maps); choosing one closes the list and scrolls the map to the
	/// chapter's first floor.
	/// </summary>
	public class MapScrollingModel : IWindowModel
	{
		private readonly IUIManager _uiManager;
		private readonly GameXmlWrapper _gameXml;
		private readonly TMapNavigator _mapNavigator;

		public MapScrollingModel(IUIManager uiManager, GameXmlWrapper gameXml, TMapNavigator mapNavigator)
		{
			_uiManager = uiManager;
			_gameXml = gameXml;
			_mapNavigator = mapNavigator;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public List<XmlNode> maps
		{
			get { return _gameXml["maps"].ChildNodes.Cast<XmlNode>().ToList(); }
		}

		public void goToFloor(int floor)
		{
			_uiManager.closeWindow(this);
			_mapNavigator.onClickGoToFloor(floor);
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
