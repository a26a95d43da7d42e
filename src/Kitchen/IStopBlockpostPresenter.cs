/*
 * Stop-blockpost presenter contract; buyPressed reports the purchase outcome through a bool
 * callback.
 */
namespace Kitchen
{
	using System;
	using Engine;

	public interface IStopBlockpostPresenter : IWindowPresenter
	{
		IStopBlockpostModel Model { get; }
		void closePressed();
		void buyPressed(Action<bool> OnResult);
		void earnPressed();
	}
}
