/*
 * Serializable pair of a remaining time value and an Action callback.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.Common
{
    [Serializable]
    public class CallbackData
    {
        public float timeRemaining;
        public Action Callback;
    }
}
