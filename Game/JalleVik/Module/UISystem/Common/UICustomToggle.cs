/*
 * A two-state button that swaps its image between an on sprite and an off sprite. A click flips
 * the state through Set, which raises the UnityEvent and then the C# event, and only when the
 * value really changes. The state is serialized, so the inspector sets the starting state and
 * OnEnable redraws it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.Common
{
    /// <summary> Generic toggle with ON/OFF Sprite. Scene requests using "set" instead of reading OnClick every time. </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/UISystem/UICustomToggle")]
    public class UICustomToggle : MonoBehaviour
    {
        [Header("UI REFERENCES")]
        [SerializeField] private Button button;

        [SerializeField] private Image targetImage;

        [Header("SPRITES")]
        [SerializeField] private Sprite onSprite;

        [SerializeField] private Sprite offSprite;

        [SerializeField] private bool isOn;

        public event Action<bool> ValueChanged;

        public UnityEvent<bool> OnValueChanged = new UnityEvent<bool>();

        public bool IsOn => isOn;

        /// <summary>
        /// When the component is added or reset in the editor, the button and image are taken from
        /// this same object.
        /// </summary>
        private void Reset()
        {
            button = GetComponent<Button>();
            targetImage = GetComponent<Image>();
        }

        private void OnEnable()
        {
            button?.onClick.AddListener(OnClickToggle);
            // Refreshing on enable makes the sprite match the serialized or last set state.
            Refresh();
        }

        private void OnDisable()
        {
            button?.onClick.RemoveListener(OnClickToggle);
        }

        /// <summary> Method: set on/off from the outside. </summary>
        public void Set(bool value)
        {
            // Setting the current value again only redraws the sprite and raises no events.
            if (isOn == value)
            {
                Refresh();
                return;
            }

            isOn = value;
            Refresh();

            OnValueChanged?.Invoke(isOn);
            ValueChanged?.Invoke(isOn);
        }

        /// <summary> Sets state without notifying the external event. </summary>
        public void SetWithoutNotify(bool value)
        {
            isOn = value;
            Refresh();
        }

        private void OnClickToggle() => Set(!isOn);

        private void Refresh()
        {
            // With no target image, the state still changes, but there is nothing to redraw.
            if (targetImage == null) return;
            targetImage.sprite = isOn ? onSprite : offSprite;
        }
    }
}
