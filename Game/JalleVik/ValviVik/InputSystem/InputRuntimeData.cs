/*
 * Event relay asset for gameplay input. Publish stores the latest state and notifies listeners,
 * and the enabled flag notifies only when it actually changes.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.InputSystem
{
    [CreateAssetMenu(fileName = "InputRuntimeData", menuName = "ValreTix/Base/InputRuntimeData", order = 1)]
    public class InputRuntimeData : ScriptableObject
    {
        public event Action<GameplayInputState> InputUpdated;

        public event Action<bool> InputEnabledChanged;

        public GameplayInputState Current { get; private set; }

        public bool IsInputEnabled { get; private set; } = true;

        public void SetInputEnabled(bool enabled)
        {
            // Setting the same value again raises no event.
            if (IsInputEnabled == enabled) return;

            IsInputEnabled = enabled;
            InputEnabledChanged?.Invoke(enabled);
        }

        public void Publish(GameplayInputState state)
        {
            Current = state;
            InputUpdated?.Invoke(state);
        }
    }
}
