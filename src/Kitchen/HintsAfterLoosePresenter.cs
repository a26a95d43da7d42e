/*
 * Presenter for the hint popup that passes reads and the close request straight through to the
 * model. Every call except init fails until init has stored the model.
 */
using Engine;
namespace Kitchen
{
    public class HintsAfterLoosePresenter : IHintsAfterLoosePresenter
    {
        private IHintsAfterLooseModel _model;

        public HintsAfterLoosePresenter()
        {
        }

        public IHintsAfterLooseModel model
        {
            get
            {
                return _model;
            }
        }
        public string GetPicID()
        {
            return _model.GetPicID();
        }

        public string GetText()
        {
            return _model.GetText();
        }
        public void init(IWindowModel model, IWindowView view)
        {
            // The view argument is ignored. A model that is not an IHintsAfterLooseModel makes
            // this cast throw.
            this._model = (IHintsAfterLooseModel)model;
        }

        public void destroy()
        {
        }

        public void closePressed()
        {
            this._model.close();
        }
    }
}
