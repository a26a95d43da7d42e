/*
 * Friends list model contract: ask with a list of friends, or close.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using Engine;
	using Models;

	public interface ITAllFriendsListModel : IWindowModel
	{
		void ask(List<BaseUser> friends);
		void close();
	}
}
