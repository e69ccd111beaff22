// Stand-in for UnityEngine.UI's Selectable, Button and Slider. A Button calls onClick when a
// left click reaches it while it is interactable (its own flag and every CanvasGroup above it);
// a Slider keeps its value within its range and reports changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        protected bool IsInteractable()
        {
            foreach (var group in this.GetComponentsInParent<CanvasGroup>())
            {
                if (!group.interactable)
                {
                    return false;
                }
            }
            return this.interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && this.isActiveAndEnabled && this.IsInteractable())
            {
                this.onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        [SerializeField] private float m_Value;

        /// <summary>Clamped to the range (and rounded with wholeNumbers); a change calls onValueChanged.</summary>
        public float value
        {
            get => this.m_Value;
            set => this.Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => this.Set(input, false);

        private void Set(float input, bool notify)
        {
            var next = Mathf.Clamp(input, this.minValue, this.maxValue);
            next = this.wholeNumbers ? Mathf.Round(next) : next;
            if (next == this.m_Value)
            {
                return;
            }
            this.m_Value = next;
            if (notify)
            {
                this.onValueChanged.Invoke(next);
            }
        }
    }
}
