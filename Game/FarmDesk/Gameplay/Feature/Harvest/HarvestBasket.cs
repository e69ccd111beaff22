using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Harvest
{
    /// <summary>
    /// The harvested fruits waiting to be sold. Rule: the basket holds up to Capacity fruits, set
    /// by the level (DefaultCapacity, 5, when the level gives none); it takes one real fruit at a
    /// time and is emptied by a sale. Every change raises OnHarvestBasketUpdatedEvent with the
    /// capacity and a copy of the fruits.
    /// </summary>
    public class HarvestBasket
    {
        public const int DefaultCapacity = 5;

        private readonly List<FruitType> fruits = new List<FruitType>();

        public IReadOnlyList<FruitType> Fruits => this.fruits;
        public int Capacity { get; private set; } = DefaultCapacity;
        public int Count => this.fruits.Count;
        public bool IsFull => this.fruits.Count >= this.Capacity;

        public void StartLevel(int capacity)
        {
            this.Capacity = capacity > 0 ? capacity : DefaultCapacity;
            this.fruits.Clear();
            this.RaiseUpdated();
        }

        public bool CanAddSingleFruit()
        {
            return !this.IsFull;
        }

        public bool TryAddSingleFruit(FruitType fruitType)
        {
            if (fruitType == FruitType.None || this.IsFull)
            {
                return false;
            }

            this.fruits.Add(fruitType);
            this.RaiseUpdated();
            return true;
        }

        public void Clear()
        {
            if (this.fruits.Count == 0)
            {
                return;
            }

            this.fruits.Clear();
            this.RaiseUpdated();
        }

        private void RaiseUpdated()
        {
            EventBus<OnHarvestBasketUpdatedEvent>.Raise(new OnHarvestBasketUpdatedEvent(this.Capacity, this.fruits.ToArray()));
        }
    }
}
