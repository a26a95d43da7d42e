namespace sound
{
    /// <summary>
    /// What the game sends with INGAME_START (training level, level or shop) and STOP_ALL_SOUNDS
    /// (the level was lost).
    /// </summary>
    public class SoundVO
    {
        public bool training;
        public bool ingame;
        public bool shop;
        public bool lose;
    }
}
