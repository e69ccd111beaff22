using System;
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Plant
{
    /// <summary>
    /// The cards on the board and what each pot holds. Rule: only a pot that is on the board has
    /// contents; the board and every pot start empty with each level.
    /// </summary>
    public class BoardManager
    {
        private readonly List<CardInstance> boardCards = new List<CardInstance>();
        private readonly Dictionary<string, PotContentState> potContents = new Dictionary<string, PotContentState>();

        public IReadOnlyList<CardInstance> BoardCards => this.boardCards;

        /// <summary>
        /// The same list as BoardCards, for HandManager to move a card onto the board.
        /// </summary>
        public List<CardInstance> MutableBoardCards => this.boardCards;

        public void StartLevel()
        {
            this.boardCards.Clear();
            this.potContents.Clear();
        }

        public void AddBoardCard(CardInstance card)
        {
            if (card == null || this.boardCards.Contains(card))
            {
                return;
            }

            card.Zone = CardZone.Board;
            this.boardCards.Add(card);
        }

        /// <summary>
        /// Null for a card that is not a pot on the board.
        /// </summary>
        public PotContentState GetOrCreatePotContent(CardInstance potCard)
        {
            if (potCard == null || potCard.CardType != FarmCardType.Pot || !this.boardCards.Contains(potCard))
            {
                return null;
            }

            if (!this.potContents.TryGetValue(potCard.InstanceId, out PotContentState potContent))
            {
                potContent = new PotContentState();
                this.potContents.Add(potCard.InstanceId, potContent);
            }

            return potContent;
        }

        public IReadOnlyList<CardInstance> GetPotIngredients(CardInstance potCard)
        {
            return potCard != null && this.potContents.TryGetValue(potCard.InstanceId, out PotContentState potContent)
                ? potContent.Ingredients
                : Array.Empty<CardInstance>();
        }
    }
}
