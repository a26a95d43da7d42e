/*
 * Holds two tag strings for tutorial objects and the kinds of click a tutorial step can wait for.
 */
namespace tutorialLib
{
    public static class TutorialTags
    {
        /// <summary>
        /// The values differ from the names: "TutorObject" and "TutorAim". Search by value when
        /// tracing their use.
        /// </summary>
        public const string TutorialObject = "TutorObject";
        public const string TutorialAim = "TutorAim";
    }

    public enum TutorialClickTypes
    {
        /// <summary>
        /// NoneClick is 0 and so is the default value. The other three are named after Unity's
        /// pointer event callbacks.
        /// </summary>
        NoneClick,
        OnPointerClick,
        OnPointerUp,
        OnPointerDown
    }
}
