/*
 * Casts the window model to ILevelGoalsModel at init and forwards close() to it, for both the
 * panel click and the auto-close.
 */
using Engine;

namespace Kitchen
{
    public class LevelGoalsPresenter : ILevelGoalsPresenter
    {
        private ILevelGoalsModel _model;

        public ILevelGoalsModel model => _model;

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (ILevelGoalsModel) model;
        }

        public void destroy()
        {
        }

        public void close()
        {
            _model.close();
        }
    }
}
