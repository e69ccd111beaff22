using UnityEngine;
using System;
using System.Collections.Generic;

namespace JalleVik.CoreSystems.ShopPackage
{
    [Serializable]
    public class BuyResult
    {
        public bool IsSuccess { get; private set; }
        public string Error { get; private set; }

        public BuyResult(bool isSuccess, string error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public static BuyResult Failure(string error) => new(false, error);
        /// <summary>
        /// Error is never null on success.
        /// </summary>
        public static BuyResult Success() => new(true, string.Empty);
    }
    public class PurchaseTracker
    {
        // Dictionary to save callbacks for each transaction
        protected Dictionary<string, Action<BuyResult, string>> callbackMap = new();
        public static readonly string ID_NOT_VALID_MESSAGE = "Invalid ID";
        public Dictionary<string, Action<BuyResult, string>> CallbackMap => callbackMap;
        // Dictionary to track the buying status for each package
        protected Dictionary<string, BuyState> buyStateDictionary = new();
        public Dictionary<string, BuyState> BuyStateDictionary => buyStateDictionary;
        // Save a callback for a transaction
        protected void SaveCallback(string transactionId, Action<BuyResult, string> callback)
        {
            // Calls with an empty or null transaction id are dropped; a repeated id replaces the
            // earlier callback.
            if (!string.IsNullOrEmpty(transactionId))
            {
                callbackMap[transactionId] = callback;
            }
        }
        // Retrieve a callback for a transaction
        protected Action<BuyResult, string> GetCallback(string transactionId)
        {
            // A null transaction id throws from TryGetValue; an unknown one returns null.
            return callbackMap.TryGetValue(transactionId, out var callback) ? callback : null;
        }
        // Set the state for a package
        protected void SetBuyState(string id, BuyState state)
        {
            buyStateDictionary[id] = state;
        }
        // Get the state of a specific package
        public BuyState GetState(string id)
        {
            // Ids never set, or reset, read as NOT_STARTED.
            return buyStateDictionary.TryGetValue(id, out var state) ? state : BuyState.NOT_STARTED;
        }

        // Reset the buying state of a specific package to allow it to be bought later
        public void ResetBuyState(string id)
        {
            if (buyStateDictionary.ContainsKey(id))
            {
                // Removing the entry puts the package back to NOT_STARTED without storing that
                // state.
                buyStateDictionary.Remove(id);
            }
        }

        // Check if the package is currently being bought
        public bool IsBuying(string id)
        {
            return GetState(id) == BuyState.PENDING;
        }

        // Check if the package has been successfully bought
        public bool IsBought(string id)
        {
            return GetState(id) == BuyState.SUCCESSED;
        }

        // Check if the buying process for the package has failed
        public bool IsBuyFailed(string id)
        {
            return GetState(id) == BuyState.FAILED;
        }

        // Reset the entire buying status dictionary (useful for cleanup or reset purposes)
        public void ResetAllBuyStates()
        {
            buyStateDictionary.Clear();
        }
        public (bool isValid, string error) OnValidate(string id)
        {
            // Only rejects empty or null ids. It does not check that the id exists or is already
            // bought.
            if (string.IsNullOrEmpty(id))
                return (false, ID_NOT_VALID_MESSAGE);
            return (true, string.Empty);
        }
        public void OnRelease()
        {
            // Clears both maps; the tracker itself stays usable afterwards.
            callbackMap.Clear();
            buyStateDictionary.Clear();
        }
    }
}
