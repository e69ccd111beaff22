/*
 * Tracks one button across frames. Tick compares the new pressed value with the stored one to set
 * the edge flags: false then true gives WasPressedThisFrame, and a further true clears that flag
 * again.
 */
using System;

namespace JalleVik.ValviVik.InputSystem
{
    /// <summary>
    /// Snapshot trạng thái từ một button trong một frame.
    /// </summary>
    [Serializable]
    public struct InputButtonState
    {
        public bool IsPressed;
        public bool WasPressedThisFrame;
        public bool WasReleasedThisFrame;

        public void Tick(bool isPressed)
        {
            WasPressedThisFrame = !IsPressed && isPressed;
            WasReleasedThisFrame = IsPressed && !isPressed;
            IsPressed = isPressed;
        }

        public void ResetFrame()
        {
            WasPressedThisFrame = false;
            WasReleasedThisFrame = false;
        }
    }
}
