using Engine;
using Kitchen;
using UnityEngine;
using Xmls;
using Zenject;

/// <summary>
/// Top-bar button of a start offer: action 1004 (the start-level offer) or the one-time
/// beginner's kits 1008 and 1016. instance is the live button, null when there is none.
/// </summary>
public class TStartOffer : MonoBehaviour
{
    public static TStartOffer instance;

    [Inject]
    private IUIManager _uiManager;

    [Inject]
    private PaymentsXmlWrapper _paymentsXml;

    private string _offerId;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void initStartOffer(string offerId)
    {
        _offerId = offerId;
        gameObject.SetActive(true);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The button: 1004 opens the start-level offer with its payment, the kits the beginner's kit.
    /// </summary>
    public void offerPressed()
    {
        if (_offerId == "1004")
        {
            _uiManager.showWindow(typeof(TOfferForStartLvl)).setData(new object[] { _paymentsXml.getOfferById("1004") });
        }
        else
        {
            _uiManager.showWindow(typeof(TOfferBeginnersKit));
        }
    }
}
