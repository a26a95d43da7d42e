/*
 * Presenter for the invite popup that casts the window model in init and passes the view's button
 * presses on to it. Calls made before init fail because no model is stored yet.
 */
using Engine;

namespace Kitchen
{
    public class InviteFriendsPopupPresenter : IInviteFriendsPopupPresenter
    {
        private IInviteFriendsPopupModel _model;

        public InviteFriendsPopupPresenter()
        {
        }

        public IInviteFriendsPopupModel model
        {
            get
            {
                return _model;
            }
        }

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (IInviteFriendsPopupModel)model;
        }

        public void receivePressed()
        {
            _model.receive();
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
