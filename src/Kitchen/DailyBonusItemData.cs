/*
 * Holds one day's reward: its day number, item key, amount and icon.
 */
using UnityEngine;

namespace Kitchen {
	public class DailyBonusItemData {
		public int dayId;
		public string dayItemId;
		public int dayItemCount;
		public Sprite dayItemSprite;
	}
}
