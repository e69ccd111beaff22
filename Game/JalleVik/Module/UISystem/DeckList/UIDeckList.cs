/*
 * Shows a read-only list of cards and offers only a close action. `Show` takes a `Data` object and
 * builds one `UIDeckListCardSlot` per card that has a DTO. Closing only invokes the caller's
 * `OnClose`, and disabling the panel destroys the slots it created.
 */
using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.DeckList
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIDeckList")]
    public class UIDeckList : Core.UISystem.UICoreSystem.UIBase
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private UIDeckListCardSlot cardSlotPrefab;
        [SerializeField] private RectTransform cardSlotContainer;

        private readonly List<UIDeckListCardSlot> spawnedSlots = new List<UIDeckListCardSlot>();
        private Data data;

        private void OnEnable()
        {
            closeButton?.onClick.AddListener(Close);
        }

        private void OnDisable()
        {
            closeButton?.onClick.RemoveListener(Close);
            // Destroying the slots here leaves a re-enabled panel empty until `Show` is called
            // again.
            ClearSpawnedSlots();
        }

        public override void Show(params object[] parameter)
        {
            // Calls without a `Data` first argument are ignored, and the previous contents stay on
            // screen.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data newData)
                return;

            data = newData;
            RebuildCards();
        }

        private void RebuildCards()
        {
            ClearSpawnedSlots();

            if (data?.Cards == null || cardSlotPrefab == null)
                return;

            // With no container assigned, clones are placed beside the prefab.
            var container = cardSlotContainer != null ? cardSlotContainer : cardSlotPrefab.transform.parent;
            foreach (var card in data.Cards)
            {
                // Cards without a DTO are skipped, unlike the compost picker, which skips only
                // null cards.
                if (card?.DTO == null)
                    continue;

                var slot = Instantiate(cardSlotPrefab, container);
                slot.gameObject.SetActive(true);
                slot.Setup(new UIDeckListCardSlot.Data
                {
                    Card = card,
                    Icon = card.CardData?.CardSprite.Value
                });
                spawnedSlots.Add(slot);
            }

            // The template is hidden after cloning when it sits inside the container, so it does
            // not appear as an extra card.
            if (cardSlotPrefab.transform.IsChildOf(container))
                cardSlotPrefab.gameObject.SetActive(false);
        }

        private void Close()
        {
            data?.OnClose?.Invoke();
        }

        private void ClearSpawnedSlots()
        {
            foreach (var slot in spawnedSlots)
            {
                // Destroyed slots read as null in Unity and are skipped.
                if (slot != null)
                    Destroy(slot.gameObject);
            }

            spawnedSlots.Clear();
        }

        public class Data
        {
            public IReadOnlyList<CardInstance> Cards;
            public Action OnClose;
        }
    }
}
