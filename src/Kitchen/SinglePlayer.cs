namespace Kitchen
{
	using System.Collections.Generic;
	using LitJson;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// One row of the tournament ranking: place, score, the reward of the place and a mark on the
	/// player's own row. The player data is {u: user id, s: score, p: place}.
	/// </summary>
	public class SinglePlayer : MonoBehaviour
	{
		public Text place;
		public Text score;
		public Text reward;
		public GameObject myRow;

		public void setData(JsonData player, string myUserId, List<int> rewards)
		{
			var p = (int)player["p"];
			place.text = p.ToString();
			score.text = player["s"].ToString();
			reward.text = p <= rewards.Count ? rewards[p - 1].ToString() : string.Empty;
			myRow.SetActive(player["u"].ToString() == myUserId);
		}
	}
}
