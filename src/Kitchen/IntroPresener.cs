/*
 * Keeps the intro model handed over at init, cast to IIntroModel, and exposes it so the view can
 * subscribe to its changes.
 */
using Engine;

namespace Kitchen
{
    public class IntroPresener : IIntroPresenter
    {
        private IIntroModel _model;

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (IIntroModel) model;
        }

        public void destroy()
        {
        }

        public IIntroModel model => _model;
    }
}
