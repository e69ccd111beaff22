/*
 * Serializable enum that chooses between one-shot and looping playback behaviour.
 */
using System;

namespace JalleVik.Core.UISystem.Animations.Dotween.Base
{
    [Serializable]
    public enum PlayBehaviour
    {
        ONE_SHOT,
        LOOP,
    }
}
