namespace JalleVik.Framework.Core.AudioSystem
{
    /// <summary>
    /// Các kênh phát – cho phép AudioManager tách nguồn phát Audio riêng hoặc áp dụng
    /// volume/mute độc lập.
    /// </summary>
    public enum AudioChannel
    {
        /// <summary>
        /// Values are explicit. Keep them stable, because serialized fields and casts store the
        /// number.
        /// </summary>
        Music = 0,
        SFX = 1,
        Ambience = 2,
        UI = 3,
        Voice = 4,
    }
}
