/*
 * Shows one reward card and reports it when clicked. Setup stores the data and fills in the name,
 * the type-based colors and the icon. Clicking the button plays a click sound and passes the card
 * to OnChosen. Any references left unassigned in the inspector are found among this object's own
 * components and its children, both on enable and in Setup.
 */
using System;
using FarmDesk.Gameplay.Feature.Card;
using JalleVik.Framework.Core.AudioSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.CardReward
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICardRewardSlot")]
    public class UICardRewardSlot : MonoBehaviour
    {
        public class Data
        {
            public FarmCardData Card;
            public Sprite Icon;
            public Action<FarmCardData> OnChosen;
        }

        [SerializeField] private Button chooseButton;

        [SerializeField] private Image backgroundImage;

        [SerializeField] private Image iconImage;

        [SerializeField] private TextMeshProUGUI nameText;

        /// <summary>
        /// The name colors for each card type are picked by GetNameColor, and types without their
        /// own color use defaultNameColor.
        /// </summary>
        [SerializeField] private Color potNameColor = new Color(0.72f, 0.45f, 0.23f);

        [SerializeField] private Color soilNameColor = new Color(0.42f, 0.28f, 0.18f);

        [SerializeField] private Color seedNameColor = new Color(0.28f, 0.58f, 0.28f);

        [SerializeField] private Color waterNameColor = new Color(0.22f, 0.55f, 0.9f);

        [SerializeField] private Color fertilizerNameColor = new Color(0.55f, 0.36f, 0.72f);

        [SerializeField] private Color defaultNameColor = Color.white;

        /// <summary>
        /// The background colors for each card type are picked by GetBackgroundColor in the same
        /// way.
        /// </summary>
        [SerializeField] private Color potBackgroundColor = new Color(0.86f, 0.68f, 0.48f);

        [SerializeField] private Color soilBackgroundColor = new Color(0.58f, 0.43f, 0.31f);

        [SerializeField] private Color seedBackgroundColor = new Color(0.66f, 0.82f, 0.48f);

        [SerializeField] private Color waterBackgroundColor = new Color(0.56f, 0.78f, 0.92f);

        [SerializeField] private Color fertilizerBackgroundColor = new Color(0.74f, 0.62f, 0.86f);

        [SerializeField] private Color defaultBackgroundColor = new Color(0.22f, 0.28f, 0.32f);

        /// <summary>
        /// This stays null until Setup runs, and until then Choose does nothing.
        /// </summary>
        private Data data;

        private void OnEnable()
        {
            // References are resolved first, so a button left unassigned in the inspector is wired
            // on this enable too.
            ResolveReferences();
            chooseButton?.onClick.AddListener(Choose);
        }

        private void OnDisable()
        {
            // OnEnable adds the listener again each time, so without this removal one click would
            // call Choose once for every past enable.
            chooseButton?.onClick.RemoveListener(Choose);
        }

        public void Setup(Data slotData)
        {
            data = slotData;
            ResolveReferences();

            // For the name, DisplayName is used if it is not blank. Otherwise the card's Id is
            // used, and if that is also blank, the text "Card".
            FarmCardDTO card = data?.Card?.CardDTO.Value;
            string displayName = card != null && !string.IsNullOrWhiteSpace(card.DisplayName)
                ? card.DisplayName
                : card?.Id;
            // A missing card or DTO falls back to None, which matches no case in the color
            // switches and so takes the default colors.
            FarmCardType cardType = card?.CardType ?? FarmCardType.None;

            nameText?.SetText(string.IsNullOrWhiteSpace(displayName) ? "Card" : displayName);
            if (nameText != null) nameText.color = GetNameColor(cardType);
            if (backgroundImage != null) backgroundImage.color = GetBackgroundColor(cardType);

            // With no icon image, only the text and colors are applied.
            if (iconImage == null) return;

            iconImage.sprite = data?.Icon;
            // The Image is disabled when there is no sprite, rather than left drawing an empty
            // graphic.
            iconImage.enabled = data?.Icon != null;
            iconImage.preserveAspect = true;
        }

        private void Choose()
        {
            // Before Setup, or with a null card, a click does nothing, not even the sound.
            if (data?.Card == null) return;

            // The sound is skipped if no AudioManager is located.
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)AudioSystem.SoundName.SOUND_EFFECT_CLICK_BUTTON);
            data.OnChosen?.Invoke(data.Card);
        }

        private void ResolveReferences()
        {
            if (backgroundImage is null) backgroundImage = GetComponent<Image>();
            // Passing true lets the lookup find a button on an inactive child as well.
            if (chooseButton is null) chooseButton = GetComponentInChildren<Button>(true);

            if (iconImage == null)
            {
                // This list includes this object's own Image, so the background is skipped. The
                // first other Image in hierarchy order becomes the icon.
                Image[] images = GetComponentsInChildren<Image>(true);
                foreach (Image image in images)
                {
                    if (image == backgroundImage) continue;

                    iconImage = image;
                    break;
                }
            }

            if (nameText == null)
            {
                // The first text component in hierarchy order, inactive ones included, is used as
                // the name label.
                TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);
                if (texts.Length > 0)
                {
                    nameText = texts[0];
                }
            }
        }

        private Color GetNameColor(FarmCardType cardType)
        {
            // Any type not listed here, None included, gets the default color.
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
    }
}
