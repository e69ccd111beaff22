using System;
using Eflatun.SceneReference;

namespace JalleVik.CoreSystems.SceneSystem
{
    [Serializable]
    public class SceneData
    {
        public SceneReference SceneReference;
        public SceneGroupType SceneGroupType;

        #region Readonly

        /// <summary>
        /// Not serialized, because it is a property. Nothing in the game sets it to true.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// These delegate to SceneReference, so they fail if no reference is assigned.
        /// </summary>
        public string SceneName => SceneReference.Name;
        public string ScenePath => SceneReference.Path;
        public string SceneGUID => SceneReference.Guid;
        public string SceneAddress => SceneReference.Address;

        #endregion

        public SceneData(SceneReference sceneReference)
        {
            SceneReference = sceneReference;
            IsLoaded = false;
        }
    }
}
