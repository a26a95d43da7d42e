using app;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Energy counter of the top bar: the player's energy, or the unlimited sign while unlimited
/// energy lasts.
/// </summary>
public class TEnergy : MonoBehaviour
{
    [SerializeField]
    private Text _energyText;

    [SerializeField]
    private GameObject _unlimited;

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
