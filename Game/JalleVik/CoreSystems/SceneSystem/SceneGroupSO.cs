using UnityEngine;

namespace JalleVik.CoreSystems.SceneSystem
{
    [CreateAssetMenu(fileName = "SO_SceneGroup", menuName = "ValreTix/Base/SceneGroupSO", order = 1)]
    public class SceneGroupSO : ScriptableObject
    {
        [Header("Scene Groups")] 
        [SerializeField] private SceneGroup sceneGroup;

        public SceneGroup SceneGroup => sceneGroup;
        
        /// <summary>
        /// The whole ScriptableObject is serialized, including the sceneGroup field.
        /// </summary>
        public string GetJson()
        {
            return JsonUtility.ToJson(this, true);
        }

        public void LoadFromJson(string json)
        {
            // JsonUtility cannot create a ScriptableObject with FromJson, so the stored fields are
            // written into this one.
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }
}
