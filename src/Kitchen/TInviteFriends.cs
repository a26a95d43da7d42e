/*
 * Window that ties together the model, view and presenter of the invite-friends popup.
 */
using Engine;

namespace Kitchen
{
    public class TInviteFriends : Window
    {
        public TInviteFriends(IWindowModel model, IWindowView view, IWindowPresenter presenter)
          : base(model, view, presenter)
        {
        }
    }
}
