/*
 * States a shop purchase moves through, from not started to outcome.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    [Serializable]
    public enum BuyState
    {
        NOT_STARTED,
        PENDING,
        SUCCESSED,
        CANCEL,
        FAILED,
    }
}
