/*
 * Shows the player's hand as clickable card slots, lets them pick a bounded number of cards and
 * reports the pick through callbacks. `Show` takes a `Data` object, resets the selection and
 * builds one `UICompostCardSlot` per non-null hand card. Each slot calls back into `ToggleCard`,
 * which changes `selectedCards` and repaints every slot in place instead of rebuilding them.
 * `Confirm` hands a copy of the selection to `OnConfirm`, and `Close` only forwards to `OnClose`,
 * so the caller decides when the panel goes away. Disabling the component destroys the slots and
 * forgets the selection.
 */
using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using JalleVik.AudioSystem;
using JalleVik.Framework.Core.AudioSystem;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.Compost
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICompost")]
    public class UICompost : Core.UISystem.UICoreSystem.UIBase
    {
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private UICompostCardSlot cardSlotPrefab;
        [SerializeField] private RectTransform cardSlotContainer;

        /// <summary>
        /// Slots created by the last rebuild. They are tracked so they can be destroyed before the
        /// next rebuild or on disable.
        /// </summary>
        private readonly List<UICompostCardSlot> spawnedSlots = new List<UICompostCardSlot>();
        /// <summary>
        /// Cards currently picked, in the order they were picked. Its size stays at or below the
        /// selection limit computed in `ToggleCard`.
        /// </summary>
        private readonly List<CardInstance> selectedCards = new List<CardInstance>();
        private Data data;

        private void OnEnable()
        {
            confirmButton?.onClick.AddListener(Confirm);
            closeButton?.onClick.AddListener(Close);
        }

        private void OnDisable()
        {
            confirmButton?.onClick.RemoveListener(Confirm);
            closeButton?.onClick.RemoveListener(Close);
            // Slots are destroyed here, so a panel that is re-enabled has no cards until `Show`
            // runs again.
            ClearSpawnedSlots();
            selectedCards.Clear();
        }

        public override void Show(params object[] parameter)
        {
            // A call without a `Data` as its first argument is ignored, which leaves the previous
            // data and slots in place.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data newData)
                return;

            data = newData;
            PlaySfx(SoundName.SOUND_EFFECT_COMPOST);
            // The selection is cleared before the rebuild, so each slot's initial `IsSelected`
            // comes from this fresh state.
            selectedCards.Clear();
            RebuildCards();
        }

        private void RebuildCards()
        {
            ClearSpawnedSlots();

            var handCards = data?.HandCards;
            if (handCards == null || cardSlotPrefab == null)
                return;

            // With no container assigned, clones go next to the prefab, which treats the prefab as
            // a scene template.
            var container = cardSlotContainer != null ? cardSlotContainer : cardSlotPrefab.transform.parent;
            for (var i = 0; i < handCards.Count; i++)
            {
                var card = handCards[i];
                if (card == null)
                    continue;

                var slot = Instantiate(cardSlotPrefab, container);
                slot.gameObject.SetActive(true);
                slot.Setup(new UICompostCardSlot.Data
                {
                    Card = card,
                    Icon = card.CardData?.CardSprite.Value,
                    IsSelected = selectedCards.Contains(card),
                    OnClicked = ToggleCard
                });
                spawnedSlots.Add(slot);
            }

            // When the template sits inside the container, it is hidden after cloning, so only the
            // clones show. Each clone was already activated on its own.
            if (cardSlotPrefab.transform.IsChildOf(container))
                cardSlotPrefab.gameObject.SetActive(false);
        }

        private void ToggleCard(CardInstance card)
        {
            // The card must be in the current hand by reference. A callback from a stale slot or a
            // foreign card changes nothing.
            if (card == null || data?.HandCards == null || !ContainsCard(data.HandCards, card))
                return;

            if (selectedCards.Contains(card))
            {
                selectedCards.Remove(card);
            }
            else if (selectedCards.Count < Mathf.Max(1, data.MaxSelection))
            {
                selectedCards.Add(card);
            }

            PlaySfx(SoundName.SOUND_EFFECT_CLICK_BUTTON);
            RefreshSlots();
        }

        private void Confirm()
        {
            // An empty selection returns silently, with no sound and no callback.
            if (selectedCards.Count == 0)
                return;

            PlaySfx(SoundName.SOUND_EFFECT_COMPOST_SUCCESS);
            // A copy is passed, so later toggles do not change the list the receiver holds.
            data?.OnConfirm?.Invoke(new List<CardInstance>(selectedCards));
        }

        private void Close()
        {
            data?.OnClose?.Invoke();
        }

        private void RefreshSlots()
        {
            foreach (var slot in spawnedSlots)
            {
                // Destroyed slots compare equal to null in Unity and are skipped.
                if (slot != null)
                    slot.Refresh(IsSlotSelected(slot));
            }
        }

        private bool IsSlotSelected(UICompostCardSlot slot)
        {
            if (slot == null)
                return false;

            return selectedCards.Contains(slot.Card);
        }

        private void ClearSpawnedSlots()
        {
            foreach (var slot in spawnedSlots)
            {
                if (slot != null)
                    Destroy(slot.gameObject);
            }

            spawnedSlots.Clear();
        }

        private static bool ContainsCard(IReadOnlyList<CardInstance> cards, CardInstance card)
        {
            for (var i = 0; i < cards.Count; i++)
            {
                if (ReferenceEquals(cards[i], card))
                    return true;
            }

            return false;
        }

        private static void PlaySfx(SoundName soundName)
        {
            // If the locator returns no audio manager, the sound is silently skipped.
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)soundName);
        }

        public class Data
        {
            public IReadOnlyList<CardInstance> HandCards;
            /// <summary>
            /// Default limit used when the caller does not set one.
            /// </summary>
            public int MaxSelection = 3;
            public Action<IReadOnlyList<CardInstance>> OnConfirm;
            public Action OnClose;
        }
    }
}
