namespace Kitchen
{
	using System.Xml;
	using Engine;
	using Purchases;
	using UnityEngine;
	using UnityEngine.UI;
	using utils;
	using Xmls;
	using Zenject;

	/// <summary>
	/// Offer view: the store price of the payment offerId (the beginner's kit 1008 unless the prefab
	/// names another); buy hands its purchase id to the presenter.
	/// </summary>
	public class OfferBeginnersKitView : MonoBehaviour, IWindowView
	{
		public string offerId = "1008";
		public Text price;

		[Inject] private readonly IPurchasesManager _purchasesManager;
		[Inject] private readonly PaymentsXmlWrapper _paymentsXml;
		[Inject] private readonly OffersXmlWrapper _offersXml;

		private IOfferBeginnersKitPresenter _presenter;
		private string _purchaseId;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (IOfferBeginnersKitPresenter)presenter;
		}

		void Start()
		{
			XmlNode payment = _paymentsXml.getOfferById(offerId);
			_purchaseId = XmlDataAdapter.attrAsString(payment, "purchase_id");
			price.text = _purchasesManager.GetProductPrice(payment, XmlDataAdapter.attrAsString(_offersXml.getOffer(offerId), "price"));
		}

		public void buyPressed()
		{
			_presenter.buyPressed(_purchaseId);
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
