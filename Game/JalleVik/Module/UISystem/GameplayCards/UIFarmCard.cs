/*
 * Draws one card instance. Setup stores the instance, fills in unassigned references from the
 * view's own hierarchy, repaints, and then raises CardChanged. Refresh takes the label from the
 * card's data, picks name and background colours by card type, and shows the card data's sprite,
 * hiding the icon when there is none. SetBackgroundColor overrides only the background, which the
 * drag component uses for hover; the next Refresh puts the type colour back.
 */
using FarmDesk.Gameplay.Feature.Card;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.GameplayCards
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIFarmCard")]
    public class UIFarmCard : MonoBehaviour
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI nameText;
        /// <summary>
        /// Name and background colours are chosen per card type; any type outside these five uses
        /// the default pair.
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
        /// <summary>
        /// Assigned only through Setup.
        /// </summary>
        public CardInstance CardInstance { get; private set; }
        /// <summary>
        /// Raised at the end of each Setup, after the view has been repainted.
        /// </summary>
        public event System.Action<UIFarmCard> CardChanged;

        public void Setup(CardInstance cardInstance)
        {
            CardInstance = cardInstance;
            // References are filled in before Refresh, so a prefab with unassigned fields still
            // shows its text and colours.
            ResolveReferences();
            Refresh();
            CardChanged?.Invoke(this);
        }

        public void Refresh()
        {
            // With no card instance, the label falls back to "Card", colours to defaults, and the
            // icon is hidden.
            FarmCardDTO dto = CardInstance?.DTO;
            nameText?.SetText(GetDisplayName(dto));
            if (nameText != null)
            {
                // A missing instance is treated as FarmCardType.None, which reaches the default
                // branch of the colour switch.
                nameText.color = GetNameColor(CardInstance?.CardType ?? FarmCardType.None);
            }

            if (backgroundImage != null)
            {
                backgroundImage.color = GetBackgroundColor(CardInstance?.CardType ?? FarmCardType.None);
            }

            if (iconImage == null)
            {
                return;
            }

            Sprite cardSprite = CardInstance?.CardData?.CardSprite.Value;
            iconImage.sprite = cardSprite;
            // The image is turned off when there is no sprite, so an empty icon is not drawn.
            iconImage.enabled = cardSprite != null;
            iconImage.preserveAspect = true;
        }

        public void SetBackgroundColor(Color color)
        {
            // Resolved here too, because this can be called before Setup has ever run.
            ResolveReferences();
            if (backgroundImage != null)
            {
                backgroundImage.color = color;
            }
        }

        /// <summary>
        /// Fills only fields that are still unassigned; references set in the inspector are kept.
        /// </summary>
        private void ResolveReferences()
        {
            if (backgroundImage is null)
            {
                backgroundImage = GetComponent<Image>();
            }

            if (iconImage == null)
            {
                // The search includes inactive children and this object's own Image. The first
                // image that is not the background becomes the icon.
                Image[] images = GetComponentsInChildren<Image>(true);
                foreach (Image image in images)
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
                TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);
                if (texts.Length > 0)
                {
                    // Takes the first text found in the hierarchy, in GetComponentsInChildren
                    // order.
                    nameText = texts[0];
                }
            }
        }

        /// <summary>
        /// Tries DisplayName, then Id, then the literal "Card"; whitespace-only values count as
        /// missing. A blank DisplayName with Id "seed_01" shows "seed_01".
        /// </summary>
        private static string GetDisplayName(FarmCardDTO dto)
        {
            if (!string.IsNullOrWhiteSpace(dto?.DisplayName))
            {
                return dto.DisplayName;
            }

            return string.IsNullOrWhiteSpace(dto?.Id) ? "Card" : dto.Id;
        }

        private Color GetNameColor(FarmCardType cardType)
        {
            switch (cardType)
            {
                case FarmCardType.Pot:
                    return potNameColor;
                case FarmCardType.Soil:
                    return soilNameColor;
                case FarmCardType.Seed:
                    return seedNameColor;
                case FarmCardType.Water:
                    return waterNameColor;
                case FarmCardType.Fertilizer:
                    return fertilizerNameColor;
                default:
                    return defaultNameColor;
            }
        }

        private Color GetBackgroundColor(FarmCardType cardType)
        {
            switch (cardType)
            {
                case FarmCardType.Pot:
                    return potBackgroundColor;
                case FarmCardType.Soil:
                    return soilBackgroundColor;
                case FarmCardType.Seed:
                    return seedBackgroundColor;
                case FarmCardType.Water:
                    return waterBackgroundColor;
                case FarmCardType.Fertilizer:
                    return fertilizerBackgroundColor;
                default:
                    return defaultBackgroundColor;
            }
        }
    }
}
