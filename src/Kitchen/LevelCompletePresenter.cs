/*
 * Casts the window model to ILevelCompleteModel at init and forwards close() to it; the view calls
 * close() when its countdown ends.
 */
using Engine;

namespace Kitchen
{
    public class LevelCompletePresenter : ILevelCompletePresenter
    {
        private ILevelCompleteModel _model;

        public ILevelCompleteModel model => _model;

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (ILevelCompleteModel) model;
        }

        public void close()
        {
            _model.close();
        }

        public void destroy()
        {
        }
    }
}
