/*
 * Declares a single changeLanguage hook for objects that react to a language switch.
 */
namespace app
{
    public interface IDynamicLanguage
    {
        void changeLanguage();
    }
}
