using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.Core.UISystem.UICoreSystem
{
    /// <summary>
    /// Handler prefabs that UIManager clones for REFERENCE loading, found by the mapping identifier
    /// of their handler class.
    /// </summary>
    [CreateAssetMenu(fileName = "SO_UIHandlerDatabase", menuName = "PribeNo/Core/UISystem/UIHandlerDatabaseSO")]
    public class UIHandlerDatabaseSO : ScriptableObject
    {
        [Header("UI HANDLER PREFABS")]
        [SerializeField]
        private List<UIBaseHandler> handlers = new List<UIBaseHandler>();

        /// <summary>
        /// The first handler with that identifier, or null when none has it.
        /// </summary>
        public UIBaseHandler GetUIHandlerReference(long mappingIdentifier)
        {
            return handlers.Find(handler => handler != null && handler.GetMappingIdentifier() == mappingIdentifier);
        }
    }
}
