/*
 * Holds the recipe XML for the cookie-shape picker. It closes its window through the UI manager,
 * and when a shape is picked it passes the chosen product id as the close result.
 */
using System;
using System.Xml;
using Engine;
using Engine.Impl.UI.C;

namespace Kitchen {
	public class CookiesShapeModel : ICookiesShapeModel {
		private readonly IUIManager _uiManager;

		public CookiesShapeModel(IUIManager uiManager) {
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public XmlNode recipiesXml { get; private set; }

		public void init() {
		}

		public void close() {
			_uiManager.closeWindow(this);
		}

		public void setData(XmlNode recipiesXml) {
			this.recipiesXml = recipiesXml;
		}

		public void shapeSelected(int prodId) {
			_uiManager.closeWindow(this, prodId);
		}

		public void destroy() {
		}
	}
}
