/*
 * Validates the package id before an ads purchase. A null or empty id is logged as a warning and
 * reported to the caller as a failed BuyResult. A valid id is logged as the attempt.
 */
using JalleVik.CoreSystems.Database.Services.AddressableSOService;
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class AdsProvider : Provider
    {
        private static readonly string ERROR = "Ads not available or failed to show.";

        public override void Buy(string id, Action<BuyResult> actionOnCompleted = null)
        {
            // Validate trước khi xử lý
            var (isValid, error) = purchaseTracker.OnValidate(id);
            if (!isValid)
            {
                Debug.LogWarning($"[{typeof(AdsProvider)}] Validation failed: {error}");
                actionOnCompleted?.Invoke(BuyResult.Failure(error));
                return;
            }
            Debug.Log($"[{typeof(AdsProvider)}] Attempting to show rewarded ads for package ID: {id}");
        }
    }
}
