/*
 * Each constant is a sound group name. SoundManager.PlaySound passes its name straight to Master
 * Audio, so each value must be spelled exactly as the group is named there.
 */
namespace sound
{
    /// <summary>
    /// Names of the sound groups the game plays.
    /// </summary>
    public static class SoundConstants
    {
        /// <summary>
        /// Every value starts with audioSwf_snd_; only the part after that prefix differs between
        /// them.
        /// </summary>
        public const string BAD_CLICK = "audioSwf_snd_bad_click";
        public const string BOOSTER_HEART_BLUST = "audioSwf_snd_booster_heart_blust";
        public const string BTN_CLICK = "audioSwf_snd_btn_click";
        public const string BUY = "audioSwf_snd_buy";
        public const string CATCHFIRE = "audioSwf_snd_catchfire";
        public const string HAPPY_LEVEL_WIN = "audioSwf_snd_happy_level_win";
        public const string ITEM_DOWN = "audioSwf_snd_item_down";
        public const string MONEY_PICKUP = "audioSwf_snd_money_pickup";
        public const string PICKUP_ITEM = "audioSwf_snd_pickup_item";
        public const string POPUP_DOWN = "audioSwf_snd_popup_down";
        public const string POPUP_UP = "audioSwf_snd_popup_up";
        public const string SERVE = "audioSwf_snd_serve";
        /// <summary>
        /// STAR_1 to STAR_3 are three separate groups, one per star, not one group played several
        /// times.
        /// </summary>
        public const string STAR_1 = "audioSwf_snd_star_1";
        public const string STAR_2 = "audioSwf_snd_star_2";
        public const string STAR_3 = "audioSwf_snd_star_3";
        public const string STIRRING = "audioSwf_snd_stirring";
        public const string TIMER_CLOSE = "audioSwf_snd_timer_close";
        public const string VSADCUST = "audioSwf_snd_vsadcust";
    }
}
