/*
 * Holds one shop package's DTO and sprite as observable values, plus a map from each required-item
 * entry to an action that buys the package with that item. The controller fills these after
 * loading. Callers look up the action for a chosen entry, or pick one at random, and invoke it
 * with this object.
 */
using System;
using System.Collections.Generic;
using JalleVik.Core.Common;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class ShopPackageData
    {
        public ObservableVariable<ShopPackageDTO> ShopPackageDTO = new ObservableVariable<ShopPackageDTO>(null);
        public ObservableVariable<Sprite> ShopPackageSprite = new ObservableVariable<Sprite>(null);

        /// <summary>
        /// Keys match by PackageDTO equality, which is reference equality unless that type
        /// overrides Equals.
        /// </summary>
        public Dictionary<PackageDTO, Action<ShopPackageData>> OnBuyPackageActions =
            new Dictionary<PackageDTO, Action<ShopPackageData>>();

        public void SetShopPackageDTO(ShopPackageDTO shopPackageDTO)
        {
            ShopPackageDTO.Value = shopPackageDTO;
        }

        public void SetShopPackageSprite(Sprite sprite)
        {
            ShopPackageSprite.Value = sprite;
        }

        public Action<ShopPackageData> GetActionOnBuy(PackageDTO packageDTO)
        {
            return OnBuyPackageActions.TryGetValue(packageDTO, out Action<ShopPackageData> action)
                ? action
                : null;
        }

        public Action<ShopPackageData> GetActionRandomOnBuy()
        {
            if (OnBuyPackageActions.Count == 0)
            {
                return null;
            }

            // The int overload excludes the upper bound, so with three actions the index is 0, 1
            // or 2. The keys are copied to a new list on every call.
            int index = UnityEngine.Random.Range(0, OnBuyPackageActions.Count);
            PackageDTO key = new List<PackageDTO>(OnBuyPackageActions.Keys)[index];
            return GetActionOnBuy(key);
        }

        public void ClearActionOnBuy(PackageDTO packageDTO)
        {
            OnBuyPackageActions.Remove(packageDTO);
        }

        /// <summary>
        /// Null actions are ignored; adding for an existing key replaces its action.
        /// </summary>
        public void AddActionOnBuy(PackageDTO packageDTO, Action<ShopPackageData> action)
        {
            if (action == null)
            {
                return;
            }

            OnBuyPackageActions[packageDTO] = action;
        }
    }
}
