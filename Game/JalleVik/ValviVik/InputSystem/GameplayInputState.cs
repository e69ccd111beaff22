/*
 * Holds one frame's input: Move and Look vectors, pointer state and six named buttons.
 * ResetFrameButtons clears only the pressed and released edge flags of the pointer's primary
 * button and of those six buttons. It keeps IsPressed and the vectors, so the next Tick can
 * compare against the previous value.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.InputSystem
{
    /// <summary>
    /// Trạng thái input read-only mà gameplay systems được phép đọc mỗi frame.
    /// </summary>
    [Serializable]
    public struct GameplayInputState
    {
        public Vector2 Move;
        public Vector2 Look;
        public InputPointerState Pointer;

        public InputButtonState Submit;
        public InputButtonState Cancel;
        public InputButtonState Pause;
        public InputButtonState Interact;
        public InputButtonState PrimaryAction;
        public InputButtonState SecondaryAction;

        public void ResetFrameButtons()
        {
            Pointer.PrimaryButton.ResetFrame();
            Submit.ResetFrame();
            Cancel.ResetFrame();
            Pause.ResetFrame();
            Interact.ResetFrame();
            PrimaryAction.ResetFrame();
            SecondaryAction.ResetFrame();
        }
    }
}
