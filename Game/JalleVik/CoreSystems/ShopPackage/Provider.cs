/*
 * Base for purchase providers. Each provider owns a PurchaseTracker and exposes Buy, which
 * subclasses override so they can validate first. The base Buy reports success on every call: it
 * runs the OnCompleted hook with the id, then passes a success BuyResult to the callback.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public abstract class Provider
    {
        protected PurchaseTracker purchaseTracker = new();
        public PurchaseTracker PurchaseTracker { get { return purchaseTracker; } }

        public virtual void Buy(string id, Action<BuyResult> actionOnCompleted = null)
        {
            #region temp
            bool success = true;
            if (success)
            {
                OnCompleted(id);
            }
            else
            {
                OnFailed();
            }
            actionOnCompleted?.Invoke(success ? BuyResult.Success() : BuyResult.Failure("abs"));
            #endregion
        }
        protected virtual void OnFailed() { }
        protected virtual void OnCompleted(string id) { }
        /// <summary>
        /// Call this last: afterwards the tracker field is null, and subclass Buy methods read it.
        /// </summary>
        public virtual void OnRelease()
        {
            purchaseTracker.OnRelease();
            purchaseTracker = null;
        }
    }
}
