/*
 * Declares a customizer that is bound once to a SecurityGuardView through init and then updated
 * with a post, the user level and a post block level.
 */
namespace mapLib
{
    public interface ISecurityGuardCustomizer
    {
        void init(SecurityGuardView view);
        void update(Post post, int userLevel, int userPostBlockLevel);
    }
}
