using app;
using Engine.Time;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Energy counter of the top bar: the player's energy, or the unlimited sign while unlimited
/// energy lasts. Below the maximum, once the refill time has passed since the last refill, it asks
/// the server for the refilled energy (/p/e) and shows what comes back.
/// </summary>
public class TEnergy : MonoBehaviour
{
    [Inject]
    private readonly Net.IServerFacade _serverFacade;
    [Inject]
    private readonly ITime _time;

    [SerializeField]
    private Text _energyText;

    [SerializeField]
    private GameObject _unlimited;

    /// <summary>
    /// The refill is counted on the device's clock, as the local server counts it.
    /// </summary>
    private void Update()
    {
        var user = (Models.MUser) Game.instance.user;
        if (user.energy < user.maxEnergy && _time.unixTimeStamp() >= user.energyTime + user.energyAddTime)
        {
            _serverFacade.updateProductsTimer(response =>
            {
                user.update((JsonData) response);
                update();
            }, null);
        }
    }

    public void update()
    {
        _energyText.text = Game.instance.user.energy.ToString();
    }

    public void updateUnlimitedEnergy()
    {
        bool unlimited = Game.instance.user.unlimitedEnergyTime > 0;
        _unlimited.SetActive(unlimited);
        _energyText.gameObject.SetActive(!unlimited);
    }
}
