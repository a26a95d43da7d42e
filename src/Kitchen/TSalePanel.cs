namespace Kitchen
{
	using LitJson;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Sale sign of the shop: shows the level the shop hands over. shopSalesObject holds the sales
	/// per map id ({a: sale, b: seen}), null while there are none.
	/// </summary>
	public class TSalePanel : MonoBehaviour
	{
		public static JsonData shopSalesObject;

		public Text level;

		public void setData(string saleLevel)
		{
			level.text = saleLevel;
		}
	}
}
