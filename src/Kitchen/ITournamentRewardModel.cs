/*
 * Observable tournament reward model contract: sprite lookup by id key, claiming the reward, and
 * close.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;

	public interface ITournamentRewardModel : IWindowModel, IObservable
	{
		Sprite getImage(string idKey);
		void getReward();
		void close();
	}
}
