using JalleVik.AudioSystem;

namespace JalleVik.Framework.Core.AudioSystem
{
    /// <summary>
    /// The sounds the game flow plays by role. Music is a SoundName for PlayBackgroundMusic; effects
    /// are the long ids that PlaySFX takes, which are SoundName values.
    /// </summary>
    public static class AudioConfig
    {
        public const SoundName MusicSoundStart = SoundName.BACKGROUND_MUSIC_MAIN_MENU;
        public const SoundName MusicGameplay = SoundName.BACKGROUND_MUSIC_MAIN_BACKGROUND;

        public const long SFXTargetCompleted = (long)SoundName.SOUND_EFFECT_SCORE_TARGET_WINNER;
        public const long SFXGameWin = (long)SoundName.SOUND_EFFECT_PLAY_WINRESULT;
        public const long SFXCollectCoin = (long)SoundName.SOUND_EFFECT_PLAY_COINPICKUP;
        public const long SFXMergeItem = (long)SoundName.SOUND_EFFECT_MERGE_ITEM;
    }
}
