// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security) and the key classes its
// obfuscator generates (GooglePlayTangle, AppleTangle). The stand-in store signs with no key, so the
// validator accepts exactly the receipts that store issued and throws IAPSecurityException for others.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
    }

    public class AppleReceipt
    {
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; internal set; }
    }

    public class IAPSecurityException : Exception
    {
    }

    /// <summary>No Google Play key: the stand-in store signs nothing.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>No Apple root certificate.</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            var receipt = StandInStore.issued(unityIAPReceipt);
            if (receipt == null)
            {
                throw new IAPSecurityException();
            }
            return new IPurchaseReceipt[] { receipt };
        }
    }
}
