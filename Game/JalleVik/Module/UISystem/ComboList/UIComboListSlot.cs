/*
 * Fills one combo row with its name, pattern text, up to a fixed number of example fruit icons,
 * the bonus with a plus sign, and the multiplier with an x prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FarmDesk.Gameplay.Feature.Card;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.ComboList
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIComboListSlot")]
    public class UIComboListSlot : MonoBehaviour
    {
        public readonly struct Data
        {
            public readonly UIComboList.ComboInfo Combo;
            public readonly Func<FruitType, Sprite> GetFruitIcon;

            public Data(UIComboList.ComboInfo combo, Func<FruitType, Sprite> getFruitIcon)
            {
                Combo = combo;
                GetFruitIcon = getFruitIcon;
            }
        }

        /// <summary>
        /// Each image shows the example fruit at the same index. Fruits beyond the array's length
        /// are not shown.
        /// </summary>
        [SerializeField] private Image[] exampleIconImages = new Image[5];

        [SerializeField] private TextMeshProUGUI nameText;

        [SerializeField] private TextMeshProUGUI patternText;

        [SerializeField] private TextMeshProUGUI bonusText;

        [SerializeField] private TextMeshProUGUI multiplierText;

        public void Setup(Data data)
        {
            UIComboList.ComboInfo combo = data.Combo;
            // A blank name falls back to the combo type's enum name.
            string displayName = string.IsNullOrWhiteSpace(combo.Name)
                ? combo.ComboType.ToString()
                : combo.Name;
            nameText?.SetText(displayName);
            patternText?.SetText(combo.Pattern ?? string.Empty);

            SetExampleIcons(combo.ExampleFruits, data.GetFruitIcon);
            bonusText?.SetText("+{0}", combo.Bonus);
            multiplierText?.SetText(FormatMultiplier(combo.Multiplier));
        }

        private static string FormatMultiplier(float value)
        {
            // Shows up to two decimals with trailing zeros dropped, always with a period: 1.25
            // gives "x1.25" and 2 gives "x2".
            return "x" + value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private void SetExampleIcons(IReadOnlyList<FruitType> fruits, Func<FruitType, Sprite> getFruitIcon)
        {
            if (exampleIconImages == null) return;

            for (int i = 0; i < exampleIconImages.Length; i++)
            {
                Image iconImage = exampleIconImages[i];
                if (iconImage == null) continue;

                // Images past the end of the fruit list count as None and are hidden, so three
                // fruits across five images leave the last two hidden.
                FruitType fruit = fruits != null && i < fruits.Count ? fruits[i] : FruitType.None;
                Sprite icon = fruit == FruitType.None ? null : getFruitIcon?.Invoke(fruit);
                iconImage.sprite = icon;
                iconImage.enabled = icon != null;
                iconImage.gameObject.SetActive(fruit != FruitType.None);
                iconImage.preserveAspect = true;
            }
        }
    }
}
