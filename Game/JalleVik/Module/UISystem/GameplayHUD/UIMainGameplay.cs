/*
 * Drives the in-game HUD. Show takes a Data object, keeps it, spawns momentum points and basket
 * slots from prefabs, hides the fail text and paints every field through RefreshAll. After that,
 * EventBus bindings made in OnEnable keep Data and the widgets current as score, turn, sale and
 * basket events arrive. Button clicks are forwarded to callbacks held in Data. Data is the shared
 * state that both the setters and the handlers read and write, and until Show receives one the
 * event handlers return early and clicks do nothing. Serialized references that are missing are
 * looked up by child name before use.
 */
using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Scoring;
using JalleVik.AudioSystem;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.Framework.Core.AudioSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.GameplayHUD {
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIMainGameplay")]
    public class UIMainGameplay : UIBase {
        /// <summary>
        /// Parameter bundle passed as the first argument to Show. The HUD keeps this same instance
        /// and writes updated counts back into it, so the caller's object follows what is on
        /// screen.
        /// </summary>
        public class Data {
            public int Level = 1;
            public string LevelLabel;
            public int ScoreCurrent;
            public int ScoreTarget;
            public int Turn;
            public int MaxTurn;
            public int CompostRemaining;
            public int DeckCount;
            public int MomentumLevel;
            /// <summary>
            /// Unset callers get one momentum point per level up to MomentumState.MaxLevel and a
            /// basket sized by HarvestBasket.DefaultCapacity.
            /// </summary>
            public int MaxMomentumLevel = MomentumState.MaxLevel;
            public int BasketCapacity = HarvestBasket.DefaultCapacity;
            /// <summary>
            /// Slot i shows entry i, and slots past the end of the list show FruitType.None. Null
            /// is allowed and leaves the sell button disabled.
            /// </summary>
            public IReadOnlyList<FruitType> BasketFruits;
            /// <summary>
            /// Used for both the basket slots and the combo banner; when it is null, slots receive
            /// a null sprite.
            /// </summary>
            public Func<FruitType, Sprite> GetFruitIcon;
            /// <summary>
            /// Invoked by the matching button click; a callback left null makes that click do
            /// nothing.
            /// </summary>
            public Action OnSettingButtonClicked;
            public Action OnSellButtonClicked;
            public Action OnCompostButtonClicked;
            public Action OnEndDayButtonClicked;
            public Action OnDeckListButtonClicked;
            public Action OnComboListButtonClicked;
        }

        [Header("TEXTS")]
        [SerializeField] private TextMeshProUGUI levelText;
        [SerializeField] private TextMeshProUGUI scoreProgressText;
        [SerializeField] private TextMeshProUGUI turnText;
        [SerializeField] private TextMeshProUGUI compostText;
        [SerializeField] private TextMeshProUGUI deckCountText;
        [SerializeField] private TextMeshProUGUI failText;

        [Header("MOMENTUM")]
        [SerializeField] private UIMomentumPoint momentumPointPrefab;
        [SerializeField] private RectTransform momentumPointContainer;

        [Header("HARVEST BASKET")]
        [SerializeField] private UIHarvestFruitSlot harvestFruitSlotPrefab;
        [SerializeField] private RectTransform harvestFruitSlotContainer;

        [Header("BUTTONS")]
        [SerializeField] private Button settingButton;
        [SerializeField] private Button sellButton;
        [SerializeField] private Button compostButton;
        [SerializeField] private Button endDayButton;
        [SerializeField] private Button deckListButton;
        [SerializeField] private Button comboListButton;

        [Header("COMBO BANNER")]
        [SerializeField] private UIComboBanner comboBanner;

        [Header("DAY BANNER")]
        [SerializeField] private UIDayBanner dayBanner;

        /// <summary>
        /// Spawned instances owned by this HUD and destroyed on each rebuild. Their counts decide
        /// how many indices SetMomentum and SetHarvestFruits walk.
        /// </summary>
        private readonly List<UIMomentumPoint> momentumPoints = new();
        private readonly List<UIHarvestFruitSlot> harvestFruitSlots = new();
        private Data data;
        private EventBinding<OnLevelScoreUpdatedEvent> scoreUpdatedBinding;
        private EventBinding<OnTurnbaseUpdatedEvent> turnbaseUpdatedBinding;
        private EventBinding<OnHarvestSoldEvent> harvestSoldBinding;
        private EventBinding<OnHarvestBasketUpdatedEvent> harvestBasketUpdatedBinding;
        /// <summary>
        /// A value of -1 means no turn has been shown yet, which suppresses the next-day sound and
        /// banner until Show or a turn event sets it.
        /// </summary>
        private int lastDisplayedTurn = -1;

        /// <summary>
        /// Null when the button is unassigned or its transform is not a RectTransform.
        /// </summary>
        public RectTransform DeckButtonRect => deckListButton != null ? deckListButton.transform as RectTransform : null;

        /// <summary>
        /// Prefers the serialized container and otherwise falls back to the prefab's parent, the
        /// same parent RebuildHarvestFruitSlots spawns into.
        /// </summary>
        public RectTransform HarvestFruitContainerRect {
            get {
                if (harvestFruitSlotContainer != null) {
                    return harvestFruitSlotContainer;
                }

                return harvestFruitSlotPrefab != null ? harvestFruitSlotPrefab.transform.parent as RectTransform : null;
            }
        }

        /// <summary>
        /// ResolveReferences runs first so that buttons found only by name also get listeners.
        /// RegisterGameplayEvents drops earlier bindings itself, so repeated enables don't
        /// subscribe twice.
        /// </summary>
        private void OnEnable() {
            ResolveReferences();
            settingButton?.onClick.AddListener(OnSettingClicked);
            sellButton?.onClick.AddListener(OnSellClicked);
            compostButton?.onClick.AddListener(OnCompostClicked);
            endDayButton?.onClick.AddListener(OnEndDayClicked);
            deckListButton?.onClick.AddListener(OnDeckListClicked);
            comboListButton?.onClick.AddListener(OnComboListClicked);
            RegisterGameplayEvents();
        }

        /// <summary>
        /// While disabled, the HUD takes no clicks, and bus events are not applied to Data or the
        /// widgets.
        /// </summary>
        private void OnDisable() {
            settingButton?.onClick.RemoveListener(OnSettingClicked);
            sellButton?.onClick.RemoveListener(OnSellClicked);
            compostButton?.onClick.RemoveListener(OnCompostClicked);
            endDayButton?.onClick.RemoveListener(OnEndDayClicked);
            deckListButton?.onClick.RemoveListener(OnDeckListClicked);
            comboListButton?.onClick.RemoveListener(OnComboListClicked);
            UnregisterGameplayEvents();
        }

        public override void Show(params object[] parameter) {
            // Anything other than a Data instance in the first slot is ignored, leaving the
            // previous Data and widgets untouched.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data data) {
                return;
            }

            this.data = data;
            ResolveReferences();
            // Seeding with the starting turn means only a larger turn triggers next-day effects.
            // For example, after Show with Turn 1, an event with CurrentTurn 1 shows no banner,
            // while CurrentTurn 2 shows the banner for day 2.
            lastDisplayedTurn = data.Turn;

            // Both rebuilds must come before RefreshAll, because SetMomentum and SetHarvestFruits
            // only update widgets that have already been spawned.
            RebuildMomentumPoints(data.MaxMomentumLevel);
            RebuildHarvestFruitSlots(data.BasketCapacity);
            // Hides fail text left from an earlier run; passing false plays no sound.
            SetFailVisible(false);
            RefreshAll();
        }

        /// <summary>
        /// Pushes every Data field to its widget. With no Data it falls back to level 1, zeros and
        /// an empty basket, and button interactability stays as it was.
        /// </summary>
        public void RefreshAll() {
            SetLevel(data?.Level ?? 1, data?.LevelLabel);
            SetScoreProgress(data?.ScoreCurrent ?? 0, data?.ScoreTarget ?? 0);
            SetTurn(data?.Turn ?? 0, data?.MaxTurn ?? 0);
            SetCompostRemaining(data?.CompostRemaining ?? 0);
            SetDeckCount(data?.DeckCount ?? 0);
            SetMomentum(data?.MomentumLevel ?? 0);
            SetHarvestFruits(data?.BasketFruits);
            RefreshButtonStates();
        }

        public void SetLevel(int level, string levelLabel) {
            // A non-blank label wins. Otherwise the number is clamped to at least 1, so level 0 or
            // -3 shows "1".
            string label = !string.IsNullOrWhiteSpace(levelLabel)
                ? levelLabel
                : Mathf.Max(1, level).ToString();
            levelText?.SetText(label);
        }

        public void SetScoreProgress(int current, int target) {
            // Negative values show as 0, so (-5, 100) renders "0/100".
            int safeCurrent = Mathf.Max(0, current);
            int safeTarget = Mathf.Max(0, target);
            scoreProgressText?.SetText("{0}/{1}", safeCurrent, safeTarget);
        }

        public void SetTurn(int value, int maxValue = 0) {
            int safeValue = Mathf.Max(0, value);
            int safeMax = Mathf.Max(0, maxValue);
            // A max of zero or less hides the limit: (3, 10) renders "3/10" and (3, 0) renders
            // "3".
            if (safeMax > 0) {
                turnText?.SetText("{0}/{1}", safeValue, safeMax);
            } else {
                turnText?.SetText("{0}", safeValue);
            }
        }

        public void SetCompostRemaining(int value) {
            // The clamped value is written back because RefreshButtonStates reads
            // Data.CompostRemaining, not the argument.
            if (data != null) {
                data.CompostRemaining = Mathf.Max(0, value);
            }

            compostText?.SetText("{0}", Mathf.Max(0, value));
            RefreshButtonStates();
        }

        public void SetDeckCount(int value) {
            // Stored clamped so Data matches the label.
            if (data != null) {
                data.DeckCount = Mathf.Max(0, value);
            }

            deckCountText?.SetText("{0}", Mathf.Max(0, value));
        }

        public void SetMomentum(int momentumLevel) {
            int safeLevel = Mathf.Max(0, momentumLevel);
            // The first safeLevel points are lit and the rest are dimmed; levels above the point
            // count light them all. With 5 points and level 2, indices 0 and 1 are lit.
            for (int i = 0; i < momentumPoints.Count; i++) {
                momentumPoints[i]?.SetActiveState(i < safeLevel);
            }
        }

        public void SetHarvestFruits(IReadOnlyList<FruitType> fruits) {
            // Walks the slots rather than the fruits, so fruits beyond the slot count are not
            // shown.
            for (int i = 0; i < harvestFruitSlots.Count; i++) {
                var fruit = fruits != null && i < fruits.Count ? fruits[i] : FruitType.None;
                harvestFruitSlots[i]?.SetFruit(fruit, data?.GetFruitIcon?.Invoke(fruit));
            }
        }

        public void SetFailVisible(bool visible) {
            // Looks up the fail text by name if it is unassigned, then toggles it. The fail sound
            // plays only when showing.
            ResolveReferences();
            if (failText != null) {
                failText.gameObject.SetActive(visible);
            }

            if (visible) {
                PlaySfx(SoundName.SOUND_EFFECT_PLAY_FAIL);
            }
        }

        private void RebuildMomentumPoints(int maxMomentumLevel) {
            // Old points are destroyed before the prefab check, so a missing prefab leaves the
            // list empty rather than stale.
            ClearSpawned(momentumPoints);
            int safeMax = Mathf.Max(0, maxMomentumLevel);
            if (momentumPointPrefab == null) {
                return;
            }

            // Without a container, points are spawned under the prefab's own parent.
            Transform container = momentumPointContainer != null ? momentumPointContainer : momentumPointPrefab.transform.parent;
            for (int i = 0; i < safeMax; i++) {
                UIMomentumPoint point = Instantiate(momentumPointPrefab, container);
                point.SetActiveState(false);
                momentumPoints.Add(point);
            }
        }

        private void RebuildHarvestFruitSlots(int basketCapacity) {
            ClearSpawned(harvestFruitSlots);
            // Clamped to at least 1, so with a prefab present even a capacity of 0 or less yields
            // one slot.
            int safeCapacity = Mathf.Max(1, basketCapacity);
            if (harvestFruitSlotPrefab == null) {
                return;
            }

            Transform container = harvestFruitSlotContainer != null
                ? harvestFruitSlotContainer
                : harvestFruitSlotPrefab.transform.parent;
            for (int i = 0; i < safeCapacity; i++) {
                UIHarvestFruitSlot slot = Instantiate(harvestFruitSlotPrefab, container);
                slot.Clear();
                harvestFruitSlots.Add(slot);
            }
        }

        /// <summary>
        /// Null entries, including objects Unity has already destroyed, are skipped. The list is
        /// emptied at once, even though Destroy only takes effect at the end of the frame.
        /// </summary>
        private static void ClearSpawned<T>(List<T> items) where T : MonoBehaviour {
            foreach (T item in items) {
                if (item != null) {
                    Destroy(item.gameObject);
                }
            }

            items.Clear();
        }

        private void RegisterGameplayEvents() {
            // Dropping any earlier bindings first keeps each handler on each bus only once.
            UnregisterGameplayEvents();

            scoreUpdatedBinding = new EventBinding<OnLevelScoreUpdatedEvent>(HandleLevelScoreUpdated);
            turnbaseUpdatedBinding = new EventBinding<OnTurnbaseUpdatedEvent>(HandleTurnbaseUpdated);
            harvestSoldBinding = new EventBinding<OnHarvestSoldEvent>(HandleHarvestSold);
            harvestBasketUpdatedBinding = new EventBinding<OnHarvestBasketUpdatedEvent>(HandleHarvestBasketUpdated);

            EventBus<OnLevelScoreUpdatedEvent>.Register(scoreUpdatedBinding);
            EventBus<OnTurnbaseUpdatedEvent>.Register(turnbaseUpdatedBinding);
            EventBus<OnHarvestSoldEvent>.Register(harvestSoldBinding);
            EventBus<OnHarvestBasketUpdatedEvent>.Register(harvestBasketUpdatedBinding);
        }

        private void UnregisterGameplayEvents() {
            if (scoreUpdatedBinding != null) {
                EventBus<OnLevelScoreUpdatedEvent>.Deregister(scoreUpdatedBinding);
            }

            if (turnbaseUpdatedBinding != null) {
                EventBus<OnTurnbaseUpdatedEvent>.Deregister(turnbaseUpdatedBinding);
            }

            if (harvestSoldBinding != null) {
                EventBus<OnHarvestSoldEvent>.Deregister(harvestSoldBinding);
            }

            if (harvestBasketUpdatedBinding != null) {
                EventBus<OnHarvestBasketUpdatedEvent>.Deregister(harvestBasketUpdatedBinding);
            }

            // Nulled so a repeat call deregisters nothing.
            scoreUpdatedBinding = null;
            turnbaseUpdatedBinding = null;
            harvestSoldBinding = null;
            harvestBasketUpdatedBinding = null;
        }

        private void HandleLevelScoreUpdated(OnLevelScoreUpdatedEvent scoreData) {
            // Events that arrive before the first Show are ignored, since there is no Data to
            // update.
            if (data == null) {
                return;
            }

            data.ScoreCurrent = scoreData.CurrentScore;
            data.ScoreTarget = scoreData.TargetScore;
            SetScoreProgress(scoreData.CurrentScore, scoreData.TargetScore);
        }

        private void HandleTurnbaseUpdated(OnTurnbaseUpdatedEvent turnbaseData) {
            if (data == null) {
                return;
            }

            // Only a strict increase counts as advancing. A repeat or a decrease, such as 5 back
            // to 1, updates the label without the sound or banner.
            bool turnAdvanced = lastDisplayedTurn >= 0 && turnbaseData.CurrentTurn > lastDisplayedTurn;
            data.Turn = turnbaseData.CurrentTurn;
            data.MaxTurn = turnbaseData.MaxTurnCount;
            SetTurn(turnbaseData.CurrentTurn, turnbaseData.MaxTurnCount);
            if (turnAdvanced) {
                PlaySfx(SoundName.SOUND_EFFECT_NEXT_DAY);
                ShowDayBanner(turnbaseData.CurrentTurn);
            }
            // Set after the comparison so the next event is measured against this one.
            lastDisplayedTurn = turnbaseData.CurrentTurn;
        }

        private void HandleHarvestSold(OnHarvestSoldEvent harvestSoldEvent) {
            // A failed sale changes nothing: no momentum update, sound or banner.
            if (data == null || !harvestSoldEvent.Result.IsSuccess) {
                return;
            }

            data.MomentumLevel = harvestSoldEvent.Result.MomentumLevel;
            SetMomentum(data.MomentumLevel);
            PlaySfx(SoundName.SOUND_EFFECT_SELL_CARDS);
            ShowComboBanner(harvestSoldEvent.Result);
        }

        private void HandleHarvestBasketUpdated(OnHarvestBasketUpdatedEvent basketEvent) {
            if (data == null) {
                return;
            }

            data.BasketCapacity = basketEvent.Capacity;
            data.BasketFruits = basketEvent.Fruits;
            // Slots are respawned only when the capacity differs from the current slot count;
            // otherwise the existing slots are refilled in place.
            if (harvestFruitSlots.Count != basketEvent.Capacity) {
                RebuildHarvestFruitSlots(basketEvent.Capacity);
            }

            SetHarvestFruits(basketEvent.Fruits);
            RefreshButtonStates();
        }

        /// <summary>
        /// ComboName is the enum value's name, and the fruit icon lookup is shared from Data.
        /// </summary>
        private void ShowComboBanner(SellHarvestResult result) {
            if (comboBanner == null) {
                return;
            }

            comboBanner.Show(new UIComboBanner.Data {
                ComboType = result.ComboResult.ComboType,
                ComboName = result.ComboResult.ComboType.ToString(),
                ComboMultiplier = result.ComboResult.ComboMultiplier,
                Fruits = result.SoldFruits,
                MomentumLevel = result.MomentumLevel,
                MomentumMultiplier = result.MomentumMultiplier,
                Payout = result.Payout,
                GetFruitIcon = data?.GetFruitIcon
            });
        }

        private void ShowDayBanner(int day) {
            ResolveReferences();
            dayBanner?.ShowDay(day);
        }

        /// <summary>
        /// Sell is enabled only while the basket holds at least one fruit, and compost only while
        /// uses remain. With no Data, both buttons keep their state.
        /// </summary>
        private void RefreshButtonStates() {
            if (data == null) {
                return;
            }

            if (sellButton != null) {
                sellButton.interactable = data.BasketFruits != null && data.BasketFruits.Count > 0;
            }

            if (compostButton != null) {
                compostButton.interactable = data.CompostRemaining > 0;
            }
        }

        /// <summary>
        /// Fills only fields that are still null, taking the first child, inactive ones included,
        /// whose name contains the keyword ignoring case. Because the match is by substring, any
        /// similarly named child that comes earlier can be picked.
        /// </summary>
        private void ResolveReferences() {
            settingButton ??= FindButtonByName("Setting");
            sellButton ??= FindButtonByName("Sell");
            compostButton ??= FindButtonByName("Compost");
            // The unspaced name is tried before the spaced one.
            endDayButton ??= FindButtonByName("EndDay") ?? FindButtonByName("End Day");
            deckListButton ??= FindButtonByName("Deck");
            comboListButton ??= FindButtonByName("Combo");
            failText ??= FindTextByName("Fail");
            dayBanner ??= this.FindComponentByName<UIDayBanner>("DayBanner") ??
                          this.FindComponentByName<UIDayBanner>("Day Banner");
        }

        /// <summary>
        /// The click handlers forward to Data's callbacks; before Show, or with the callback unset,
        /// a click does nothing.
        /// </summary>
        private void OnSettingClicked() {
            data?.OnSettingButtonClicked?.Invoke();
        }

        private void OnSellClicked() {
            data?.OnSellButtonClicked?.Invoke();
        }

        private void OnCompostClicked() {
            data?.OnCompostButtonClicked?.Invoke();
        }

        private void OnEndDayClicked() {
            data?.OnEndDayButtonClicked?.Invoke();
        }

        private void OnDeckListClicked() {
            data?.OnDeckListButtonClicked?.Invoke();
        }

        private void OnComboListClicked() {
            data?.OnComboListButtonClicked?.Invoke();
        }

        /// <summary>
        /// Returns the first match in GetComponentsInChildren order, or null if none matches.
        /// </summary>
        private Button FindButtonByName(string keyword) {
            foreach (Button button in GetComponentsInChildren<Button>(true)) {
                if (button.name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0) {
                    return button;
                }
            }

            return null;
        }

        private TextMeshProUGUI FindTextByName(string keyword) {
            foreach (TextMeshProUGUI text in GetComponentsInChildren<TextMeshProUGUI>(true)) {
                if (text.name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0) {
                    return text;
                }
            }

            return null;
        }

        private T FindComponentByName<T>(string keyword) where T : Component {
            foreach (T component in GetComponentsInChildren<T>(true)) {
                if (component.name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0) {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// The audio manager is fetched on each call, and the sound is skipped when the locator
        /// returns null.
        /// </summary>
        private static void PlaySfx(SoundName soundName) {
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)soundName);
        }
    }
}
