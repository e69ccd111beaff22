/*
 * Shows a reference panel of scoring combos and fruit values. Show takes a Data object, writes the
 * formula text, and rebuilds two lists of slots, each sorted and each given the same fruit icon
 * lookup. The close button only calls Data.OnClose. Disabling the panel unhooks the button and
 * destroys every spawned slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Scoring;
using JalleVik.Core.UISystem.UICoreSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.ComboList
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIComboList")]
    public class UIComboList : UIBase
    {
        /// <summary> Data passed through UISystem.OpenUI(... parameter).</summary>
        public class Data
        {
            public string Formula;
            public IReadOnlyList<ComboInfo> Combos;
            public IReadOnlyList<FruitValueInfo> FruitValues;
            /// <summary>
            /// This is passed to every slot. When it is null, the slots show no fruit icons.
            /// </summary>
            public Func<FruitType, Sprite> GetFruitIcon;
            /// <summary>
            /// Close only calls this callback, and nothing in this class hides the panel itself.
            /// </summary>
            public Action OnClose;
        }

        /// <summary>
        /// An immutable description of one combo, shown as one slot.
        /// </summary>
        public readonly struct ComboInfo
        {
            public readonly ComboType ComboType;
            public readonly string Name;
            public readonly string Pattern;
            public readonly IReadOnlyList<FruitType> ExampleFruits;
            public readonly int Bonus;
            public readonly float Multiplier;

            public ComboInfo(ComboType comboType, string name, string pattern, IReadOnlyList<FruitType> exampleFruits, int bonus, float multiplier)
            {
                ComboType = comboType;
                Name = name;
                Pattern = pattern;
                ExampleFruits = exampleFruits;
                Bonus = bonus;
                Multiplier = multiplier;
            }
        }

        public readonly struct FruitValueInfo
        {
            public readonly FruitType FruitType;
            public readonly int Value;

            public FruitValueInfo(FruitType fruitType, int value)
            {
                FruitType = fruitType;
                Value = value;
            }
        }

        [SerializeField] private Button closeButton;

        [SerializeField] private UIComboListSlot comboSlotPrefab;

        [SerializeField] private RectTransform comboSlotContainer;

        [SerializeField] private UIComboListFruitValueSlot fruitValueSlotPrefab;

        [SerializeField] private RectTransform fruitValueSlotContainer;

        [SerializeField] private TextMeshProUGUI formulaText;

        private readonly List<UIComboListSlot> spawnedSlots = new List<UIComboListSlot>();
        /// <summary>
        /// Fruit-value slots are tracked apart from combo slots, so they can be cleared on their
        /// own.
        /// </summary>
        private readonly List<UIComboListFruitValueSlot> spawnedFruitValueSlots =
            new List<UIComboListFruitValueSlot>();

        private Data data;

        private void OnEnable()
        {
            // This is paired with the removal in OnDisable, so the listener is added only once per
            // enable.
            closeButton?.onClick.AddListener(Close);
        }

        private void OnDisable()
        {
            closeButton?.onClick.RemoveListener(Close);
            ClearSpawnedSlots();
        }

        public override void Show(params object[] parameter)
        {
            // A call with no Data as the first parameter is ignored, and the current content
            // stays.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data uiData) return;

            data = uiData;
            formulaText?.SetText(data.Formula);
            // The order matters here: RebuildCombos also clears the fruit-value slots, so running
            // it after RebuildFruitValues would destroy those new slots.
            RebuildCombos();
            RebuildFruitValues();
        }

        private void RebuildCombos()
        {
            ClearSpawnedSlots();

            // When there are no combos or no template, the lists are left empty, but the fruit
            // values are still rebuilt afterwards.
            if (data?.Combos == null || comboSlotPrefab == null) return;

            Transform container = comboSlotContainer != null
                ? comboSlotContainer
                : comboSlotPrefab.transform.parent;
            // Combos are sorted ascending by multiplier, then bonus, then enum value. For example,
            // (x2,+10), (x1.5,+20) and (x2,+5) show as x1.5/+20, x2/+5, x2/+10.
            IEnumerable<ComboInfo> combos = data.Combos
                .OrderBy(combo => combo.Multiplier)
                .ThenBy(combo => combo.Bonus)
                .ThenBy(combo => combo.ComboType);

            foreach (ComboInfo combo in combos)
            {
                UIComboListSlot slot = Instantiate(comboSlotPrefab, container);
                // The template may have been deactivated by an earlier build, so each copy is
                // activated explicitly.
                slot.gameObject.SetActive(true);
                slot.Setup(new UIComboListSlot.Data(combo, data.GetFruitIcon));
                spawnedSlots.Add(slot);
            }

            // The template is hidden only when it sits inside the container.
            if (comboSlotPrefab.transform.IsChildOf(container))
            {
                comboSlotPrefab.gameObject.SetActive(false);
            }
        }

        private void RebuildFruitValues()
        {
            ClearSpawnedFruitValueSlots();

            if (data?.FruitValues == null || fruitValueSlotPrefab == null) return;

            Transform container = fruitValueSlotContainer != null
                ? fruitValueSlotContainer
                : fruitValueSlotPrefab.transform.parent;
            // Equal values are ordered by the fruit enum's name as a string, so ties are
            // alphabetical, not in enum order.
            IEnumerable<FruitValueInfo> fruitValues = data.FruitValues
                .OrderBy(fruitValue => fruitValue.Value)
                .ThenBy(fruitValue => fruitValue.FruitType.ToString());

            foreach (FruitValueInfo fruitValue in fruitValues)
            {
                UIComboListFruitValueSlot slot = Instantiate(fruitValueSlotPrefab, container);
                slot.gameObject.SetActive(true);
                slot.Setup(new UIComboListFruitValueSlot.Data(fruitValue, data.GetFruitIcon));
                spawnedFruitValueSlots.Add(slot);
            }

            if (fruitValueSlotPrefab.transform.IsChildOf(container))
            {
                fruitValueSlotPrefab.gameObject.SetActive(false);
            }
        }

        private void Close()
        {
            data?.OnClose?.Invoke();
        }

        private void ClearSpawnedSlots()
        {
            foreach (UIComboListSlot slot in spawnedSlots)
            {
                if (slot != null) Destroy(slot.gameObject);
            }

            spawnedSlots.Clear();
            // Clearing the combo slots also clears the fruit-value slots, so OnDisable empties
            // both lists with one call.
            ClearSpawnedFruitValueSlots();
        }

        private void ClearSpawnedFruitValueSlots()
        {
            foreach (UIComboListFruitValueSlot slot in spawnedFruitValueSlots)
            {
                if (slot != null) Destroy(slot.gameObject);
            }

            spawnedFruitValueSlots.Clear();
        }
    }
}
