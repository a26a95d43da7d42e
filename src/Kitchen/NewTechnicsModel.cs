/*
 * Holds the XML item nodes for the NewTechnics window and closes that window through the UI
 * manager, reporting whether the player cancelled or chose the shop. setData replaces the list and
 * raises OnChanged with an empty field name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Kitchen
{
    public class NewTechnicsModel : INewTechnicsModel
	{
		readonly Engine.IUIManager _uiManager;

		public NewTechnicsModel(Engine.IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public List<XmlNode> items { get; private set; }

        public void init()
		{
        }

		public void destroy()
		{
        }

        public void setData(List<XmlNode> items)
		{
			this.items = items;
			Engine.WindowModelHelper.safeCall(OnChanged, string.Empty, null, null);
		}

		public void close()
		{
			_uiManager.closeWindow(this, new Result(Result.CANCEL));
		}

		public void toShop()
		{
			_uiManager.closeWindow(this, new Result(Result.SHOP));
		}

		/// <summary>
		/// Result handed to the UI manager on close; type holds CANCEL or SHOP.
		/// </summary>
		public class Result
		{
			public const string CANCEL = "RESULT_CANCEL";
			public const string SHOP = "RESULT_SHOP";

			public readonly string type;

			public Result(string type)
			{
				this.type = type;
			}
		}
	}
}
