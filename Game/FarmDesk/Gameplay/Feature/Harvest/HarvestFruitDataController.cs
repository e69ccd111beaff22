using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FarmDesk.Gameplay.Feature.Card;
using UnityEngine;

namespace FarmDesk.Gameplay.Feature.Harvest
{
    /// <summary>
    /// Loads one icon per fruit from Resources: the sprite at "Sprites/Fruits/&lt;FruitType&gt;"
    /// (e.g. Sprites/Fruits/Strawberry) for every FruitType but None. A missing icon is logged and
    /// read back as null.
    /// </summary>
    public class HarvestFruitDataController
    {
        private const string ResourceIconPath = "Sprites/Fruits";

        private readonly Dictionary<FruitType, Sprite> fruitIcons = new Dictionary<FruitType, Sprite>();

        public bool IsInited { get; private set; }

        /// <summary>
        /// Loads synchronously; IsInited is set before the init event is raised, so a listener
        /// that calls InitAsync again returns at once.
        /// </summary>
        public UniTask InitAsync()
        {
            if (this.IsInited)
            {
                return UniTask.CompletedTask;
            }

            this.fruitIcons.Clear();
            foreach (FruitType fruitType in Enum.GetValues(typeof(FruitType)))
            {
                if (fruitType == FruitType.None)
                {
                    continue;
                }

                Sprite icon = Resources.Load<Sprite>($"{ResourceIconPath}/{fruitType}");
                if (icon == null)
                {
                    Debug.LogWarning($"[HarvestFruitDataController] Missing fruit icon: {ResourceIconPath}/{fruitType}");
                }

                this.fruitIcons[fruitType] = icon;
            }

            this.IsInited = true;
            EventBus<OnInitializeHarvestFruitDataControllerEvent>.Raise(new OnInitializeHarvestFruitDataControllerEvent());
            Debug.Log($"[HarvestFruitDataController] Loaded | SUCCESS | Total Icons: {this.fruitIcons.Count}");
            return UniTask.CompletedTask;
        }

        public Sprite GetFruitIcon(FruitType fruitType)
        {
            return this.fruitIcons.TryGetValue(fruitType, out Sprite icon) ? icon : null;
        }

        public void Release()
        {
            this.fruitIcons.Clear();
            this.IsInited = false;
        }
    }
}
