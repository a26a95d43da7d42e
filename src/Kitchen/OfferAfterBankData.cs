/*
 * Display data for the after-bank offer, filled by TOfferAfterBankModel.setData and shown by
 * TOfferAfterBankView.
 */
namespace Kitchen
{
    public class OfferAfterBankData
    {
        public string oldCost;
        public string buyCost;
        public string purchaseId;
        public string discountPercent;
        public int offerAmount;
        public int offerId;
    }
}
