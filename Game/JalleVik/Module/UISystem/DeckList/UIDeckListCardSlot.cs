/*
 * Draws one card in the deck list with its name, type-based colors and icon. It has no button and
 * no selection state. `Setup` fills any missing references from the slot's hierarchy and then
 * draws the card in one pass. The same data always produces the same look.
 */
using FarmDesk.Gameplay.Feature.Card;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.DeckList
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIDeckListCardSlot")]
    public class UIDeckListCardSlot : MonoBehaviour
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI nameText;
        /// <summary>
        /// Per-type name and background colors that can be edited in the inspector. Any type not
        /// listed uses the default pair.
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

        public void Setup(Data data)
        {
            // References are resolved on every `Setup`, but only fields that are still empty get
            // filled.
            ResolveReferences();

            FarmCardDTO dto = data?.Card?.DTO;
            // Falls back from a non-blank display name to `CardId`, and then to "Card" when both
            // are blank.
            string cardName = dto != null && !string.IsNullOrWhiteSpace(dto.DisplayName)
                ? dto.DisplayName
                : data?.Card?.CardId;
            // With no DTO, the type is `None`, which selects the default colors.
            FarmCardType cardType = dto != null ? dto.CardType : FarmCardType.None;
            nameText?.SetText(string.IsNullOrWhiteSpace(cardName) ? "Card" : cardName);
            if (nameText != null)
                nameText.color = GetNameColor(cardType);
            if (backgroundImage != null)
                backgroundImage.color = GetBackgroundColor(cardType);

            // Without an icon image, the method returns after the name and colors have already
            // been applied.
            if (iconImage == null)
                return;

            iconImage.sprite = data?.Icon;
            // Disabling the image when there is no sprite prevents a blank solid rectangle.
            iconImage.enabled = data?.Icon != null;
            iconImage.preserveAspect = true;
        }

        private void ResolveReferences()
        {
            // Uses the root's `Image` as the background when none is assigned.
            if (backgroundImage is null)
                backgroundImage = GetComponent<Image>();

            if (iconImage == null)
            {
                // Searches inactive children and the root as well. The background is skipped, so
                // the icon becomes the first other `Image`.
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
                // The first text in hierarchy order is taken as the name label.
                var texts = GetComponentsInChildren<TextMeshProUGUI>(true);
                if (texts.Length > 0)
                    nameText = texts[0];
            }
        }

        private Color GetNameColor(FarmCardType cardType)
        {
            // `None` and any type without a case return the default name color.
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
            // `None` and any type without a case return the default background color.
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
        }
    }
}
