/*
 * A serializable, named list of SceneData with lookups by name, path, GUID, address or
 * SceneGroupType.
 */
using System;
using System.Collections.Generic;

namespace JalleVik.CoreSystems.SceneSystem
{
    [Serializable]
    public class SceneGroup
    {
        public string GroupName = "Default Group";

        public List<SceneData> Scenes = new List<SceneData>();

        public SceneData GetSceneDataByName(string sceneName)
        {
            // Find returns the first match in list order, or null. All four string lookups ignore
            // case, so "Menu" matches "menu".
            return Scenes.Find(scene => scene.SceneName.Equals(sceneName, StringComparison.OrdinalIgnoreCase));
        }

        public SceneData GetSceneDataByPath(string scenePath)
        {
            return Scenes.Find(scene => scene.ScenePath.Equals(scenePath, StringComparison.OrdinalIgnoreCase));
        }

        public SceneData GetSceneDataByGUID(string sceneGUID)
        {
            return Scenes.Find(scene => scene.SceneGUID.Equals(sceneGUID, StringComparison.OrdinalIgnoreCase));
        }

        public SceneData GetSceneDataByAddress(string sceneAddress)
        {
            return Scenes.Find(scene => scene.SceneAddress.Equals(sceneAddress, StringComparison.OrdinalIgnoreCase));
        }

        public SceneData GetSceneDataByType(SceneGroupType sceneGroupType)
        {
            // With several scenes of one type, only the earliest in the list is returned.
            return Scenes.Find(scene => scene.SceneGroupType == sceneGroupType);
        }

        public string GetSceneNameByType(SceneGroupType sceneGroupType)
        {
            var sceneData = GetSceneDataByType(sceneGroupType);
            // Gives an empty string when no scene has the type, so callers get no null name.
            return sceneData == null ? string.Empty : sceneData.SceneName;
        }
    }
}
