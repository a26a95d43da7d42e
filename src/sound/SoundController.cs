using app;

namespace sound
{
    /// <summary>
    /// Switches the music with the game's events: kitchen music while a level or the shop runs, the
    /// map's music on the map; stops the sounds when a level ends.
    /// </summary>
    public class SoundController
    {
        private readonly ISoundManager _soundManager;
        private int _page;
        private bool _inGame;

        public SoundController(ISoundManager soundManager)
        {
            _soundManager = soundManager;
            Game.instance.OnChanged += onGameEvent;
        }

        private void onGameEvent(string type, object arg2, object arg3)
        {
            switch (type)
            {
                case AppEvents.INGAME_START:
                    _inGame = true;
                    _soundManager.PlayKitchenMusic(Game.instance.user.currentLevelId);
                    break;
                case AppEvents.INGAME_END:
                    _inGame = false;
                    _soundManager.PlayMapMusic(_page);
                    break;
                case AppEvents.MAP_NAVIGATOR_SHOW_PAGE:
                    _page = (int)arg2;
                    if (!_inGame)
                    {
                        _soundManager.PlayMapMusic(_page);
                    }
                    break;
                case AppEvents.STOP_ALL_SOUNDS:
                    _soundManager.StopAllSounds();
                    break;
            }
        }
    }
}
