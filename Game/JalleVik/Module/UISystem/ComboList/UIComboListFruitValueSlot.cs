/*
 * Fills one fruit-value row with the fruit's enum name, its value as text, and an icon from the
 * lookup passed in by the combo list.
 */
using System;
using FarmDesk.Gameplay.Feature.Card;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.ComboList
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIComboListFruitValueSlot")]
    public class UIComboListFruitValueSlot : MonoBehaviour
    {
        public readonly struct Data
        {
            public readonly UIComboList.FruitValueInfo FruitValue;
            public readonly Func<FruitType, Sprite> GetFruitIcon;

            public Data(UIComboList.FruitValueInfo fruitValue, Func<FruitType, Sprite> getFruitIcon)
            {
                FruitValue = fruitValue;
                GetFruitIcon = getFruitIcon;
            }
        }

        [SerializeField] private Image iconImage;

        [SerializeField] private TextMeshProUGUI nameText;

        [SerializeField] private TextMeshProUGUI valueText;

        public void Setup(Data data)
        {
            UIComboList.FruitValueInfo fruitValue = data.FruitValue;
            nameText?.SetText(fruitValue.FruitType.ToString());
            valueText?.SetText("{0}", fruitValue.Value);

            if (iconImage == null) return;

            // None skips the lookup and hides the icon object. A real fruit with no sprite keeps
            // the object active, with only the Image disabled.
            Sprite icon = fruitValue.FruitType == FruitType.None
                ? null
                : data.GetFruitIcon?.Invoke(fruitValue.FruitType);

            iconImage.sprite = icon;
            iconImage.enabled = icon != null;
            iconImage.gameObject.SetActive(fruitValue.FruitType != FruitType.None);
            iconImage.preserveAspect = true;
        }
    }
}
