/*
 * Contract for the friends' gift model: reward data, item sprites, and closing with a cancel flag.
 */
namespace Kitchen
{
	using Engine;
	using Models;
	using UnityEngine;

	public interface IGiftFromFriendsModel : IWindowModel, IObservable
	{
		void setData(MCharacter model);
		Sprite getImage(string idKey);
		void close(bool isCanceled);
	}
}
