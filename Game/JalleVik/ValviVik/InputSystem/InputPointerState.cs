/*
 * Snapshot of one pointer for a frame: screen and world position, movement, whether it is over UI,
 * and the primary button, whose press flags are forwarded.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.InputSystem
{
    [Serializable]
    public struct InputPointerState
    {
        public Vector2 ScreenPosition;
        public Vector2 ScreenDelta;
        public Vector3 WorldPosition;

        public bool IsOverUI;
        public InputButtonState PrimaryButton;

        public bool IsPressed => PrimaryButton.IsPressed;
        public bool WasPressedThisFrame => PrimaryButton.WasPressedThisFrame;
        public bool WasReleasedThisFrame => PrimaryButton.WasReleasedThisFrame;
    }
}
