using LitJson;

namespace Purchases
{
	/// <summary>
	/// A store receipt as the validation queue keeps it (serialized to JSON). Unity's receipt is
	/// {"Store","TransactionID","Payload"}; a Google Play payload holds the purchase JSON and its
	/// signature, any other store's payload is kept whole with only the product id known.
	/// </summary>
	public class PurchaseReceipt
	{
		public string TransactionID;
		public string Payload;
		public bool isSubscription;
		public PurchasePayload ParsedPayload;

		/// <summary>
		/// Null for an empty receipt; throws for one that is not Unity's receipt JSON.
		/// </summary>
		public static PurchaseReceipt Parse(string unityReceipt, string productId, bool isSubscription)
		{
			if (string.IsNullOrEmpty(unityReceipt))
				return null;

			JsonData receipt = JsonMapper.ToObject(unityReceipt);
			string payload = receipt["Payload"].ToString();
			PurchasePayload parsedPayload;
			if (receipt["Store"].ToString() == UnityEngine.Purchasing.GooglePlay.Name)
			{
				JsonData googlePayload = JsonMapper.ToObject(payload);
				parsedPayload = new PurchasePayload(googlePayload["json"].ToString(), googlePayload["signature"].ToString());
			}
			else
			{
				parsedPayload = new PurchasePayload(payload, string.Empty, new PayloadJSON { productId = productId });
			}

			return new PurchaseReceipt
			{
				TransactionID = receipt["TransactionID"].ToString(),
				Payload = payload,
				isSubscription = isSubscription,
				ParsedPayload = parsedPayload
			};
		}
	}
}
