/*
 * Presenter that keeps the window's model from init and turns a close press into the model's close
 * call; it ignores the view and has nothing to release in destroy.
 */
using Engine;

namespace Kitchen
{
    public class FirstFBConnectPresenter : IFirstFBConnectPresenter, IWindowPresenter
    {
        private IFirstFBConnectModel _model;

        public FirstFBConnectPresenter()
        {
        }

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (IFirstFBConnectModel)model;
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
