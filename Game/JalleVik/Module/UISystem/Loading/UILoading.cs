/*
 * Loading screen view with an empty Data type and no behavior beyond UIBase.
 */
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.Loading {
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/UISystem/UILoading")]
    public class UILoading : UIBase {
        public class Data {
        }
    }
}
