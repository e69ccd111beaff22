/*
 * Contract for shop entries keyed by string id: get data or a sprite, and check, add or spend
 * amounts.
 */
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public interface IShopData
    {
        object GetData(string id);
        bool IsEnough(string id, int amount);
        bool Add(string id, int amount);
        bool Spend(string id, int amount);
        Sprite GetSprite(string id);
    }
}
