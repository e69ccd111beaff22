/*
 * Draws one card in the compost picker: its name, type colors, icon and a selected marker, and
 * reports clicks back to its owner. `Setup` stores a `Data` and draws it, and `Refresh` redraws it
 * with a selection flag supplied by the owner. Any inspector references left empty are filled from
 * the slot's own hierarchy before each draw. A click forwards the slot's card to the `OnClicked`
 * callback and does not change any visuals itself.
 */
using System;
using FarmDesk.Gameplay.Feature.Card;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.Compost
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICompostCardSlot")]
    public class UICompostCardSlot : MonoBehaviour
    {
        [SerializeField] private Button selectButton;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private GameObject selectedState;
        /// <summary>
        /// Name and background colors for each card type. They are used by `GetNameColor` and
        /// `GetBackgroundColor`, and any type without its own entry falls back to the default pair.
        /// </summary>
        [SerializeField] private Color potNameColor = new Color(0.72f, 0.45f, 0.23f);
        [SerializeField] private Color soilNameColor = new Color(0.42f, 0.28f, 0.18f);
        [SerializeField] private Color seedNameColor = new Color(0.28f, 0.58f, 0.28f);
        [SerializeField] private Color waterNameColor = new Color(0.22f, 0.55f, 0.9f);
        [SerializeField] private Color fertilizerNameColor = new Color(0.55f, 0.36f, 0.72f);
        [SerializeField] private Color defaultNameColor = Color.white;
        [SerializeField] private Color potBackgroundColor = new Color(0.86f, 0.68f, 0.48f);
        [SerializeField] private Color soilBackgroundColor = new Color(0.58f, 0.43f, 0.31f);
        [SerializeField] private Color seedBackgroundColor = new Color(0.66f, 0.82f, 0.48f);
        [SerializeField] private Color waterBackgroundColor = new Color(0.56f, 0.78f, 0.92f);
        [SerializeField] private Color fertilizerBackgroundColor = new Color(0.74f, 0.62f, 0.86f);
        [SerializeField] private Color defaultBackgroundColor = new Color(0.22f, 0.28f, 0.32f);

        private Data data;

        /// <summary>
        /// Is null until `Setup` has been called with a card. The owner reads it to decide whether
        /// this slot is selected.
        /// </summary>
        public CardInstance Card => data?.Card;

        private void OnEnable()
        {
            // References are resolved first, so a button left unassigned in the inspector is wired
            // on this enable too.
            ResolveReferences();
            selectButton?.onClick.AddListener(Click);
        }

        private void OnDisable()
        {
            selectButton?.onClick.RemoveListener(Click);
        }

        public void Setup(Data slotData)
        {
            data = slotData;
            // The initial selected state comes from the data, and a missing value draws the slot
            // as unselected.
            Refresh(data?.IsSelected ?? false);
        }

        public void Refresh(bool isSelected)
        {
            ResolveReferences();

            FarmCardDTO dto = data?.Card?.DTO;
            // The name falls back in order: the display name if it is not blank, then `CardId`,
            // then the literal "Card". For example, a display name of spaces with a null `CardId`
            // shows "Card".
            string cardName = dto != null && !string.IsNullOrWhiteSpace(dto.DisplayName)
                ? dto.DisplayName
                : data?.Card?.CardId;
            // A card without a DTO is drawn with the default colors.
            FarmCardType cardType = dto != null ? dto.CardType : FarmCardType.None;
            nameText?.SetText(string.IsNullOrWhiteSpace(cardName) ? "Card" : cardName);
            if (nameText != null)
                nameText.color = GetNameColor(cardType);
            if (backgroundImage != null)
                backgroundImage.color = GetBackgroundColor(cardType);

            if (iconImage != null)
            {
                iconImage.sprite = data?.Icon;
                // The icon is hidden when there is no sprite, because an enabled `Image` without a
                // sprite draws a solid rectangle.
                iconImage.enabled = data?.Icon != null;
                iconImage.preserveAspect = true;
            }

            if (selectedState != null)
                selectedState.SetActive(isSelected);
        }

        private void Click()
        {
            // A slot that has no card ignores clicks.
            if (data?.Card == null)
                return;

            data.OnClicked?.Invoke(data.Card);
        }

        private void ResolveReferences()
        {
            // The background falls back to an `Image` on the slot's root object.
            if (backgroundImage is null)
                backgroundImage = GetComponent<Image>();

            // Inactive children are searched too, so a button on a hidden child is still found.
            if (selectButton is null)
                selectButton = GetComponentInChildren<Button>(true);

            if (iconImage == null)
            {
                // This search includes the root's own components. Skipping the background keeps
                // the icon from resolving to the same `Image`, and the first other `Image` in
                // hierarchy order becomes the icon.
                foreach (var image in GetComponentsInChildren<Image>(true))
                {
                    if (image != backgroundImage)
                    {
                        iconImage = image;
                        break;
                    }
                }
            }

            if (nameText == null)
            {
                var texts = GetComponentsInChildren<TextMeshProUGUI>(true);
                // The first text in hierarchy order becomes the name label.
                if (texts.Length > 0)
                    nameText = texts[0];
            }
        }

        private Color GetNameColor(FarmCardType cardType)
        {
            // Types such as `None` that have no case here get the default name color.
            return cardType switch
            {
                FarmCardType.Pot => potNameColor,
                FarmCardType.Soil => soilNameColor,
                FarmCardType.Seed => seedNameColor,
                FarmCardType.Water => waterNameColor,
                FarmCardType.Fertilizer => fertilizerNameColor,
                _ => defaultNameColor
            };
        }

        private Color GetBackgroundColor(FarmCardType cardType)
        {
            // Types without a case here, including `None`, get the default background.
            return cardType switch
            {
                FarmCardType.Pot => potBackgroundColor,
                FarmCardType.Soil => soilBackgroundColor,
                FarmCardType.Seed => seedBackgroundColor,
                FarmCardType.Water => waterBackgroundColor,
                FarmCardType.Fertilizer => fertilizerBackgroundColor,
                _ => defaultBackgroundColor
            };
        }

        public class Data
        {
            public CardInstance Card;
            public Sprite Icon;
            public Action<CardInstance> OnClicked;
            /// <summary>
            /// Is read only by `Setup`. After that, the owner passes selection through `Refresh`.
            /// </summary>
            public bool IsSelected;
        }
    }
}
