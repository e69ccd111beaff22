/*
 * Groups the ten InputActionReference fields that InputManager reads and switches them all on or
 * off together. Enable and Disable hand each reference to a helper that uses null-conditional
 * access, so an unassigned reference, or one with no action, is skipped instead of throwing.
 * InputManager calls Enable from its OnEnable and Disable from its OnDisable.
 */
using System;
using UnityEngine.InputSystem;

namespace JalleVik.ValviVik.InputSystem
{
    /// <summary>
    /// InputActionReference references for the default DrateTo action map.
    /// </summary>
    [Serializable]
    public class InputActionBindings
    {
        public InputActionReference Move;
        public InputActionReference Look;
        public InputActionReference PointerPosition;
        public InputActionReference PointerPress;
        public InputActionReference Submit;
        public InputActionReference Cancel;
        public InputActionReference Pause;
        public InputActionReference Interact;
        public InputActionReference PrimaryAction;
        public InputActionReference SecondaryAction;

        public void Enable()
        {
            Enable(Move);
            Enable(Look);
            Enable(PointerPosition);
            Enable(PointerPress);
            Enable(Submit);
            Enable(Cancel);
            Enable(Pause);
            Enable(Interact);
            Enable(PrimaryAction);
            Enable(SecondaryAction);
        }

        public void Disable()
        {
            Disable(Move);
            Disable(Look);
            Disable(PointerPosition);
            Disable(PointerPress);
            Disable(Submit);
            Disable(Cancel);
            Disable(Pause);
            Disable(Interact);
            Disable(PrimaryAction);
            Disable(SecondaryAction);
        }

        private static void Enable(InputActionReference actionReference)
        {
            // InputManager's ReadVector2 and ReadButton read only enabled actions; a disabled
            // action reads as zero or false.
            actionReference?.action?.Enable();
        }

        private static void Disable(InputActionReference actionReference)
        {
            actionReference?.action?.Disable();
        }
    }
}
