/*
 * Joins the level goals model, view and presenter into a popup window through the base Window
 * constructor.
 */
using Engine;

namespace Kitchen
{
    public class LevelGoalsPopup : Window
    {
        public LevelGoalsPopup(IWindowModel model, IWindowView view, IWindowPresenter presenter)
            : base(model, view, presenter)
        {
        }
    }
}
