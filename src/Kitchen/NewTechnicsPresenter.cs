/*
 * Presenter for the NewTechnics window: it keeps the model given in init, forwards close and shop
 * presses to it, and builds the comma-joined item description.
 */
using System.Text;
using System.Xml;
using utils;

namespace Kitchen
{
    public class NewTechnicsPresenter : INewTechnicsPresenter
	{
		readonly Engine.Localization.ILocalization _localization;

		INewTechnicsModel _model;
		string _itemsDesc;

		public NewTechnicsPresenter(Engine.Localization.ILocalization localization)
		{
			_localization = localization;
		}

		public INewTechnicsModel model
		{
			get { return _model; }
		}

		public void init(Engine.IWindowModel model, Engine.IWindowView view)
		{
			_model = (INewTechnicsModel)model;
		}

		public void destroy()
        {
        }

		public void closePressed()
		{
			_model.close();
		}

		public void toShopPressed()
		{
			_model.toShop();
		}

		public string itemsDesc
		{
			get
			{
				// Built on the first read and cached; it is rebuilt only while empty, so it does
				// not follow later changes to the items. For example, ids 3 and 8 give the
				// localized ITEMS_PROD_ID_3 and ITEMS_PROD_ID_8 joined by ", ".
				if (string.IsNullOrEmpty(_itemsDesc))
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < _model.items.Count; i++)
					{
						XmlNode item = _model.items[i];
						if (sb.Length > 0)
						{
							sb.Append(", ");
						}

						sb.Append(_localization["ITEMS_PROD_ID_" + XmlDataAdapter.attrAsString(item, "id")]);
					}

					_itemsDesc = sb.ToString();
				}

				return _itemsDesc;
			}
		}
    }
}
