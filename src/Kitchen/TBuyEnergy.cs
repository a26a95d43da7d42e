/*
 * Window type that passes the energy model, view and presenter to its base.
 */
namespace Kitchen {
    public class TBuyEnergy : Engine.Window {

        public TBuyEnergy(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter) : base(model, view, presenter) {

        }
    }
}
