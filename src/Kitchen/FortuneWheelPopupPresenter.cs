/*
 * Picks a prize on each stop and passes it to the model, which closes the wheel and opens the
 * reward popup. The attempt counter lives only in this presenter, so a new presenter starts at
 * attempt 1.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using System.Xml;
	using Engine;
	using utils;

	/// <summary>
	/// Fortune wheel presenter: a stop lands on a prize of the attempt's table in ads.xml, drawn by
	/// its "prob" weight; the prize gives "gold" or "money".
	/// </summary>
	public class FortuneWheelPopupPresenter : IFortuneWheelPopupPresenter
	{
		private readonly IRandom _random;
		private IFortuneWheelPopupModel _model;
		private int _attempt;

		public FortuneWheelPopupPresenter(IRandom random)
		{
			_random = random;
		}

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (IFortuneWheelPopupModel)model;
		}

		public void closePressed()
		{
			_model.close();
		}

		public void stopPressed()
		{
			// The counter is raised before use, so the first stop reads the table for attempt 1.
			List<XmlNode> prizes = XmlDataAdapter.getChildrenOfType(rewardsData(++_attempt), "item");
			int total = 0;
			foreach (XmlNode prize in prizes)
			{
				total += XmlDataAdapter.attrAsInt(prize, "prob");
			}
			int roll = _random.Range(0, total);
			// This is a weighted pick. With prob values 10, 30 and 60, the total is 100. A roll of
			// 35 falls to 25 after the first prize and to -5 after the second, so the second prize
			// wins. A table with no items gives no prize.
			foreach (XmlNode prize in prizes)
			{
				roll -= XmlDataAdapter.attrAsInt(prize, "prob");
				if (roll < 0)
				{
					// A prize with a gold attribute pays that gold; any other prize pays its money
					// attribute.
					bool gold = XmlDataAdapter.hasOwnProperty(prize, "gold");
					showReward(gold, XmlDataAdapter.attrAsInt(prize, gold ? "gold" : "money"));
					return;
				}
			}
		}

		public void showReward(bool b, int awardValue)
		{
			_model.showReward(b, awardValue);
		}

		public Dictionary<int, int> probabilitiesData(int num)
		{
			return _model.advertismentXmlWrapper().getWheelAdsByDay(num);
		}

		public XmlNode rewardsData(int attempt)
		{
			return _model.advertismentXmlWrapper().getWheelRewardByAttempt(attempt);
		}

		public void destroy() { }
	}
}
