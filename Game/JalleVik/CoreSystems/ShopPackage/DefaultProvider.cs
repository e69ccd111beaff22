/*
 * A purchase provider that rejects a null or empty package id with a logged warning and a failure
 * result. Any other id is passed to the shared base flow in Provider.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class DefaultProvider : Provider
    {
        public override void Buy(string id, Action<BuyResult> actionOnCompleted = null)
        {
            // Validate trước khi xử lý
            var (isValid, error) = purchaseTracker.OnValidate(id);
            if (!isValid)
            {
                Debug.LogWarning($"[{typeof(DefaultProvider)}] Validation failed: {error}");
                actionOnCompleted?.Invoke(BuyResult.Failure(error));
                return;
            }
            base.Buy(id, actionOnCompleted);
        }
    }
}
