using System;
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Deck;
using FarmDesk.Gameplay.Feature.GameState;

namespace FarmDesk.Gameplay.Feature.Hand
{
    /// <summary>
    /// Composting trades hand cards for new ones. Rule: a compost takes 1 to MaxCardsPerCompost
    /// different cards from the hand and uses one of the level's compost actions; the cards go
    /// back into the draw pile (which is reshuffled) and the hand is refilled to its size. An
    /// empty or too large selection, a card not in hand, or no compost action left is refused
    /// and changes nothing.
    /// </summary>
    public class CompostManager
    {
        public int MaxCardsPerCompost { get; private set; }

        public void StartLevel(int maxCardsPerCompost)
        {
            this.MaxCardsPerCompost = Math.Max(1, maxCardsPerCompost);
        }

        public CompostResult TryCompost(IReadOnlyList<CardInstance> selectedCards, LevelRuntimeState levelState,
            HandManager handManager, DeckManager deckManager)
        {
            if (levelState == null || handManager == null || deckManager == null)
            {
                return CompostResult.Fail("Missing compost dependency.");
            }

            if (selectedCards == null || selectedCards.Count == 0)
            {
                return CompostResult.Fail("No cards selected.");
            }

            if (selectedCards.Count > this.MaxCardsPerCompost)
            {
                return CompostResult.Fail($"At most {this.MaxCardsPerCompost} cards can be composted.");
            }

            var checkedCards = new HashSet<CardInstance>();
            foreach (CardInstance card in selectedCards)
            {
                if (card == null || !checkedCards.Add(card) || !handManager.Hand.Contains(card))
                {
                    return CompostResult.Fail("Selected card is not in hand.");
                }
            }

            // Every check is done before the action is used, so a refused compost costs nothing.
            if (!levelState.TryConsumeCompost())
            {
                return CompostResult.Fail("No compost actions left.");
            }

            foreach (CardInstance card in selectedCards)
            {
                handManager.TryRemoveFromHand(card);
            }

            deckManager.DiscardRange(selectedCards);
            handManager.RefillHand(deckManager);
            return CompostResult.Success(levelState.CompostRemaining);
        }
    }
}
