/*
 * Serializable enum listing KILL, COMPLETED and PAUSE as the actions to take on stop.
 */
using System;

namespace JalleVik.Core.UISystem.Animations.Dotween.Base
{
    [Serializable]
    public enum ActionOnStop
    {
        KILL,
        COMPLETED,
        PAUSE,
    }
}
