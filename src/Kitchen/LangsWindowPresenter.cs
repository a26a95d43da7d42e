/*
 * At init, casts the window model to ILangsWindowModel and exposes it to the view. It forwards the
 * view's close request to the model's close().
 */
using Engine;

namespace Kitchen
{
    public class LangsWindowPresenter : ILangsWindowPresenter
    {
        private ILangsWindowModel _model;

        public ILangsWindowModel model => _model;

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (ILangsWindowModel) model;
        }

        public void closePressed()
        {
            _model.close();
        }

        public void destroy()
        {
        }
    }
}
