using System;
using UnityEngine;

namespace JalleVik.Core.Gameplay.Module.Gameplay
{
    /// <summary>
    /// INITIALIZING is value 0, so an unset GameState field reads as INITIALIZING.
    /// </summary>
    [Serializable]
    public enum GameState
    {
        INITIALIZING, //Khoi dong, khoi tao game
        PLAYING, //Dang choi
        PAUSED, //Tam dung
        BREAKTIME, //khi tam dung bang UI, ko cong time
        TIMEOUT,
        GAMEOVER,
        VICTORY,
    }
}
