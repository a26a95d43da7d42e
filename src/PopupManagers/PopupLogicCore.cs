namespace PopupManagers
{
    /// <summary>
    /// Base of a popup's show logic; the subclass decides in its constructor what to open.
    /// </summary>
    public abstract class PopupLogicCore
    {
        protected readonly PopupActors _logicActors;

        protected PopupLogicCore(PopupActors actors)
        {
            _logicActors = actors;
        }
    }
}
