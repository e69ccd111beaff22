using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.Core.Common
{
    /// <summary>
    /// A value that tells its listeners when it changes. Setting an equal value raises nothing.
    /// </summary>
    [Serializable]
    public class ObservableVariable<T>
    {
        [SerializeField] private T value;

        public event Action<T> OnValueChanged;

        public ObservableVariable()
        {
        }

        public ObservableVariable(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get => this.value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                this.OnValueChanged?.Invoke(value);
            }
        }
    }
}
