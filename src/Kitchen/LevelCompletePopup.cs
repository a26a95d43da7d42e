/*
 * Joins the level complete model, view and presenter into a popup window through the base Window
 * constructor.
 */
using Engine;

namespace Kitchen
{
    public class LevelCompletePopup : Window
    {
        public LevelCompletePopup(IWindowModel model, IWindowView view, IWindowPresenter presenter)
            : base(model, view, presenter)
        {
        }
    }
}
