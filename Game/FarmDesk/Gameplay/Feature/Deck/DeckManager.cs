/*
 * Runs the card flow for one level. StartLevel copies the run deck into a deck list and a separate
 * draw pile, then shuffles the pile. Draw takes cards off the front of the pile into the hand, and
 * Discard puts cards back into the draw pile and reshuffles it. No separate discard pile is kept,
 * so DiscardPileCount always reports zero.
 */
using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Deck
{
    public class DeckManager
    {
        private readonly List<CardInstance> deck = new List<CardInstance>();
        private readonly List<CardInstance> drawPile = new List<CardInstance>();
        private readonly Random random = new Random();

        public IReadOnlyList<CardInstance> Deck => deck;
        public IReadOnlyList<CardInstance> DrawPile => drawPile;
        public int DeckCount => deck.Count;
        public int DrawPileCount => drawPile.Count;
        public int DiscardPileCount => 0;

        public void StartLevel(IEnumerable<CardInstance> runDeck)
        {
            deck.Clear();
            drawPile.Clear();

            if (runDeck != null)
            {
                foreach (CardInstance sourceCard in runDeck)
                {
                    if (sourceCard?.CardData == null)
                    {
                        continue;
                    }

                    // Each card is cloned twice, so deck entries and draw-pile entries are
                    // distinct instances with their own ids, and drawing never removes a card from
                    // the deck list.
                    CardInstance runtimeDeckCard = sourceCard.CloneToZone(CardZone.Deck);
                    deck.Add(runtimeDeckCard);
                    drawPile.Add(runtimeDeckCard.CloneToZone(CardZone.DrawPile));
                }
            }

            ShuffleDrawPile();
        }

        public List<CardInstance> Draw(int count)
        {
            // Clamps the request to what is left: with 3 cards in the pile, Draw(5) returns 3
            // cards and Draw(-1) returns none.
            int drawCount = Math.Max(0, Math.Min(count, drawPile.Count));
            var result = new List<CardInstance>(drawCount);

            for (int i = 0; i < drawCount; i++)
            {
                CardInstance card = drawPile[0];
                drawPile.RemoveAt(0);
                card.Zone = CardZone.Hand;
                result.Add(card);
            }

            return result;
        }

        public void Discard(CardInstance card)
        {
            if (card == null)
            {
                return;
            }

            card.Zone = CardZone.DrawPile;
            drawPile.Add(card);
            // The whole pile is reshuffled on every discard, so DiscardRange with n cards shuffles
            // n times.
            ShuffleDrawPile();
        }

        public void DiscardRange(IEnumerable<CardInstance> cards)
        {
            if (cards == null)
            {
                return;
            }

            foreach (CardInstance card in cards)
            {
                Discard(card);
            }
        }

        /// <summary>
        /// Fisher-Yates shuffle: walks from the last index down to 1 and swaps each slot with a
        /// random index from 0 up to and including that slot.
        /// </summary>
        private void ShuffleDrawPile()
        {
            for (int i = drawPile.Count - 1; i > 0; i--)
            {
                int randomIndex = random.Next(i + 1);
                (drawPile[i], drawPile[randomIndex]) = (drawPile[randomIndex], drawPile[i]);
            }
        }
    }
}
