/*
 * Joins the bank model and view. A tab press sets the model's gold flag, and its change event
 * makes the view rebuild the pack list. Buy and close presses go straight to the model, and
 * destroy drops the subscription.
 */
namespace Kitchen
{
	using System.Xml;
	using Engine;

	public class BankPresenter : IWindowPresenter
	{
		private BankView _view;

		public BankModel model { get; private set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (BankModel)model;
			_view = (BankView)view;
			this.model.OnChanged += onModelChanged;
		}

		public void destroy()
		{
			model.OnChanged -= onModelChanged;
		}

		private void onModelChanged(string field, object old, object value)
		{
			if (field == BankModel.field_gold)
			{
				_view.showItems();
			}
		}

		public void tabPressed(bool gold)
		{
			model.setData(gold);
		}

		public void buyPressed(XmlNode item)
		{
			model.buy(item);
		}

		public void closePressed()
		{
			model.close();
		}
	}
}
