/*
 * IAP purchase path with the same guard: a null or empty id yields a warning and a failure
 * callback. Any other id falls through to Provider's base purchase.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class IAPProvider : Provider
    {
        public override void Buy(string id, Action<BuyResult> actionOnCompleted = null)
        {
            var (isValid, error) = purchaseTracker.OnValidate(id);
            if (!isValid)
            {
                Debug.LogWarning($"[{typeof(IAPProvider)}] Validation failed: {error}");
                actionOnCompleted?.Invoke(BuyResult.Failure(error));
                return;
            }
            base.Buy(id, actionOnCompleted);
        }
    }
}
