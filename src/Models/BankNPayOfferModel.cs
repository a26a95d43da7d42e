using System;
using LitJson;

namespace Models
{
    /// <summary>
    /// The bank's "pay N times" bonus offer: active while the server's replies carry its data ("bp").
    /// PaymentResultAction receives the server's bonus answer after a purchase; the offer's icon sets it.
    /// </summary>
    public class BankNPayOfferModel
    {
        private JsonData _data;

        public Action<JsonData> PaymentResultAction = delegate { };

        public bool active()
        {
            return _data != null;
        }

        public void deactivate()
        {
            _data = null;
        }

        public void updateData(JsonData data)
        {
            _data = data;
        }
    }
}
