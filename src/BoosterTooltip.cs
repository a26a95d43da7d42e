using Engine.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The tooltip over a locked booster button (IngameBoosterPanel, PauseView): it names the level
/// at which the booster opens.
/// </summary>
public class BoosterTooltip : MonoBehaviour
{
	public Text levelText;

	[Inject] private ILocalization _localization;

	public int boosterOpenLevel
	{
		set { levelText.text = _localization["LEVEL_N"] + value; }
	}
}
