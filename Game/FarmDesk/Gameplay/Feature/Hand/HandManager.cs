using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Deck;

namespace FarmDesk.Gameplay.Feature.Hand
{
    /// <summary>
    /// The cards in hand. Rule: the hand is refilled from the draw pile up to the level's hand
    /// size (with fewer cards when the pile runs out); a card leaves the hand when it is played
    /// onto the board or into a pot, or when it is given back to the draw pile (end of day,
    /// compost).
    /// </summary>
    public class HandManager
    {
        private readonly List<CardInstance> hand = new List<CardInstance>();
        private int handSize;

        public IReadOnlyList<CardInstance> Hand => this.hand;
        public int HandCount => this.hand.Count;

        /// <summary>
        /// Empties the hand; the cards of the previous level are not kept.
        /// </summary>
        public void StartLevel(int handSize)
        {
            this.hand.Clear();
            this.handSize = Math.Max(0, handSize);
        }

        public void RefillHand(DeckManager deckManager)
        {
            if (deckManager == null)
            {
                return;
            }

            // Draw marks the drawn cards as in hand.
            this.hand.AddRange(deckManager.Draw(this.handSize - this.hand.Count));
        }

        /// <summary>
        /// The card's zone is left to whoever takes it next (a pot or the draw pile).
        /// </summary>
        public bool TryRemoveFromHand(CardInstance card)
        {
            return card != null && this.hand.Remove(card);
        }

        public bool TryMoveCardToBoard(CardInstance card, List<CardInstance> boardCards)
        {
            if (boardCards == null || !this.TryRemoveFromHand(card))
            {
                return false;
            }

            card.Zone = CardZone.Board;
            boardCards.Add(card);
            return true;
        }

        public List<CardInstance> RemoveAllCards()
        {
            var removedCards = new List<CardInstance>(this.hand);
            this.hand.Clear();
            return removedCards;
        }
    }
}
