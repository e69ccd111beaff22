/*
 * Shows a pick-one card reward panel. Show takes a Data object and rebuilds one slot per non-null
 * card, and every slot gets the same OnRewardChosen callback. Slots are created under a container
 * and tracked so they can be destroyed on the next rebuild or when the panel is disabled.
 */
using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.CardReward
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICardReward")]
    public class UICardReward : UIBase
    {
        /// <summary> Data passed through UISystem.OpenUI(... parameter).</summary>
        public class Data
        {
            public IReadOnlyList<FarmCardData> RewardCards;
            public Action<FarmCardData> OnRewardChosen;
        }

        [SerializeField] private UICardRewardSlot rewardSlotPrefab;

        [SerializeField] private RectTransform rewardSlotContainer;

        private readonly List<UICardRewardSlot> spawnedSlots = new List<UICardRewardSlot>();

        private Data data;

        /// <summary>
        /// Slots are destroyed on disable, so each opening rebuilds them from the Data given to
        /// Show.
        /// </summary>
        private void OnDisable()
        {
            ClearSpawnedSlots();
        }

        public override void Show(params object[] parameter)
        {
            // A call with no Data as the first parameter is ignored, and the previous data and
            // slots stay.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data uiData) return;

            data = uiData;
            RebuildRewards();
        }

        private void RebuildRewards()
        {
            ClearSpawnedSlots();

            IReadOnlyList<FarmCardData> cards = data?.RewardCards;
            if (cards == null || rewardSlotPrefab == null) return;

            // With no container assigned, slots are placed beside the template under its parent.
            Transform container = rewardSlotContainer != null ? rewardSlotContainer : rewardSlotPrefab.transform.parent;
            for (int i = 0; i < cards.Count; i++)
            {
                FarmCardData card = cards[i];
                // Null entries are skipped, so three cards with one null give two slots.
                if (card == null) continue;

                UICardRewardSlot slot = Instantiate(rewardSlotPrefab, container);
                // The template may already be deactivated by an earlier rebuild, so each copy is
                // activated explicitly.
                slot.gameObject.SetActive(true);
                slot.Setup(new UICardRewardSlot.Data
                {
                    Card = card,
                    Icon = card.CardSprite.Value,
                    OnChosen = data.OnRewardChosen
                });
                spawnedSlots.Add(slot);
            }

            // The template is hidden only when it sits inside the container, so it does not show
            // as an extra empty slot.
            if (rewardSlotPrefab.transform.IsChildOf(container))
            {
                rewardSlotPrefab.gameObject.SetActive(false);
            }
        }

        private void ClearSpawnedSlots()
        {
            foreach (UICardRewardSlot slot in spawnedSlots)
            {
                if (slot != null) Destroy(slot.gameObject);
            }

            spawnedSlots.Clear();
        }
    }
}
