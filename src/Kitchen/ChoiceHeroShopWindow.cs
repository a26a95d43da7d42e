/*
 * A window type that adds nothing of its own: its constructor just hands model, view and presenter
 * to Engine.Window.
 */
namespace Kitchen
{
    public class ChoiceHeroShopWindow : Engine.Window 
    {
        public ChoiceHeroShopWindow(Engine.IWindowModel model,Engine.IWindowView view, Engine.IWindowPresenter presenter)
            :base(model, view, presenter)
        {

        }

    }   
}
