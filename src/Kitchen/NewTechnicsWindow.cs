/*
 * Remembers the model of the most recently constructed window in a static field. new_item returns
 * that model's items, or a shared empty list before any window has been built.
 */
using System.Collections.Generic;
using System.Xml;

namespace Kitchen
{
	public class NewTechnicsWindow : Engine.Window
	{
		static List<XmlNode> _defaultNewItem = new List<XmlNode>();
		static NewTechnicsModel _lastModel;

        public NewTechnicsWindow(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter) : 
            base(model, view, presenter)
		{
			_lastModel = (NewTechnicsModel)model;
		}

		public static List<XmlNode> new_item
		{
			get { return _lastModel != null ? _lastModel.items : _defaultNewItem; }
		}
	}
}
