/*
 * Sets a guard post's tooltip and clip visibility from the user's level; both require the post
 * level to be at least userPostBlockLevel, and init hides the view's tooltip panel.
 */
using mapLib;

namespace Customization.restaurant
{
    public class SecurityGuardCustomizer : ISecurityGuardCustomizer
    {
        public SecurityGuardCustomizer()
        {
        
        }

        public void init(SecurityGuardView view)
        {
            view.tooltipPanel.SetActive(false);
        }

        public void update(Post post, int userLevel, int userPostBlockLevel)
        {
            var postLevel = post.getLevel();
            var isBannerOpened = postLevel >= userPostBlockLevel;
            
            // Example with post level 4 and block level 3: user level 5 shows tooltip and clip,
            // level 3 shows only the clip, level 6 shows neither.
            post.isTooltipVisible = postLevel + 1 == userLevel && isBannerOpened;
            post.isClipVisible = postLevel + 1 >= userLevel && isBannerOpened;
        }
    }
}
