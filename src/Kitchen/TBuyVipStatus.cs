/*
 * Declares a Window subclass whose only code hands its model, view and presenter unchanged to the
 * base constructor.
 */
using Engine;
using UnityEngine;
namespace Kitchen
{
    public class TBuyVipStatus : Window
    {
        public TBuyVipStatus(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) { }
    }
}
