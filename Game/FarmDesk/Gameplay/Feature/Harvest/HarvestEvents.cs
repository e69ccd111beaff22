using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Harvest
{
    /// <summary>
    /// Raised by GameplayLevelManager after each successful sale.
    /// </summary>
    public struct OnHarvestSoldEvent : IEvent
    {
        public SellHarvestResult Result;

        public OnHarvestSoldEvent(SellHarvestResult result)
        {
            this.Result = result;
        }
    }

    /// <summary>
    /// Raised by HarvestBasket whenever its capacity or its fruits change; Fruits is a copy.
    /// </summary>
    public struct OnHarvestBasketUpdatedEvent : IEvent
    {
        public int Capacity;
        public IReadOnlyList<FruitType> Fruits;

        public OnHarvestBasketUpdatedEvent(int capacity, IReadOnlyList<FruitType> fruits)
        {
            this.Capacity = capacity;
            this.Fruits = fruits;
        }
    }

    /// <summary>
    /// Raised by HarvestFruitDataController once the fruit icons have loaded.
    /// </summary>
    public struct OnInitializeHarvestFruitDataControllerEvent : IEvent
    {
    }
}
