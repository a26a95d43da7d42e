using System;
using System.Collections.Generic;
using Engine;
using Models;
using UnityEngine;
using Zenject;

/// <summary>
/// Top-bar button of the current offer of the server's offer chain ("ofl"): shown while the user
/// has one; a press opens that offer's window with its data.
/// </summary>
public class TDynamicOffer : MonoBehaviour
{
    [Inject]
    private IUIManager _uiManager;

    [Inject]
    private IMUser _user;

    public void initDynamicOffer()
    {
        gameObject.SetActive(_user.checkCurrentFBOffer() != null);
    }

    public void offerPressed()
    {
        foreach (KeyValuePair<Type, object> offer in _user.checkCurrentFBOffer())
        {
            _uiManager.showWindow(offer.Key).setData(offer.Value);
        }
    }
}
