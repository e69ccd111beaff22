/*
 * Loads every SceneGroupSO asset under one Resources folder into a dictionary keyed by group name,
 * then raises OnSceneGroupsLoaded synchronously. Lookups read that dictionary afterward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.CoreSystems.SceneSystem
{
    public class SceneGroupRawdatas
    {
        private static readonly string SCENE_GROUP_RESOURCE_PATH = "SODatas/SceneGroups";
        public event Action OnSceneGroupsLoaded;
        private Dictionary<string, SceneGroupSO> sceneGroupDictionary = new();

        public Dictionary<string, SceneGroupSO> SceneGroups => sceneGroupDictionary;

        public void Load()
        {
            // Load can be called again. It starts from an empty dictionary, so the result holds
            // only the assets found on this call.
            sceneGroupDictionary.Clear();
            var loadedGroups = Resources.LoadAll<SceneGroupSO>(SCENE_GROUP_RESOURCE_PATH);
            foreach (var sceneGroupSO in loadedGroups)
            {
                var sceneGroup = sceneGroupSO.SceneGroup;
                if (sceneGroup == null)
                    continue;
                // Assets with no group or an empty name are dropped. For a repeated name, the
                // first asset in load order is kept.
                if (string.IsNullOrEmpty(sceneGroup.GroupName) || sceneGroupDictionary.ContainsKey(sceneGroup.GroupName))
                    continue;
                sceneGroupDictionary[sceneGroup.GroupName] = sceneGroupSO;
            }

            // This is raised even when no asset was found.
            OnSceneGroupsLoaded?.Invoke();
        }

        public SceneGroupSO Get(string groupName)
        {
            // Returns null for an unknown name.
            sceneGroupDictionary.TryGetValue(groupName, out var sceneGroupSO);
            return sceneGroupSO;
        }
        
        public IEnumerable<SceneGroupSO> GetAll()
        {
            return sceneGroupDictionary.Values;
        }
    }
}
