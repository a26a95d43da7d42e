/*
 * Holds a store purchase's raw JSON receipt and its signature together with the parsed form. The
 * two-argument constructor parses the JSON into PayloadJSON with LitJson's JsonMapper, which
 * matches public fields to JSON keys by name. The three-argument constructor takes an object that
 * is already parsed.
 */
using LitJson;
using UnityEngine;
using Zenject;

public class PurchasePayload
{
    public PurchasePayload()
    { }

    public PurchasePayload(string json, string signature)
    {
        Json = json;
        Signature = signature;
        ParsedJson = JsonMapper.ToObject<PayloadJSON>(Json);
    }

    public PurchasePayload(string json, string signature, PayloadJSON parsedJson)
    {
        Json = json;
        Signature = signature;
        ParsedJson = parsedJson;
    }

    public PayloadJSON ParsedJson { get; private set; }
    public string Json { get; private set; }
    public string Signature { get; private set; }
}

public class PayloadJSON
{
    public string orderId;
    public string productId;
    public string purchaseToken;
    public string packageName;
    public string developerPayload;
    public long purchaseTime;
    public int purchaseState;
    public bool autoRenewing;

    public PayloadJSON()
    { }
}
