/*
 * Window type for the chief bonus, passing its model, view and presenter to the base Window.
 */
using Engine;
using UnityEngine;

namespace Kitchen
{
	public class TChiefBonusWindow : Window
	{
		public TChiefBonusWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
