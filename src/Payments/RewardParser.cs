using System.Collections.Generic;
using System.Xml;

namespace Payments
{
	/// <summary>
	/// Turns a payments.xml entry into the rewards it grants. An interface despite its name: the
	/// parsers implement it.
	/// </summary>
	public interface RewardParser
	{
		List<PaymentReward> getRewards(XmlNode payment);
	}
}
