using System;

namespace JalleVik.CoreSystems.SceneSystem
{
    /// <summary>
    /// None is value 0 and so the default for unset fields. Append new types to keep stored values
    /// stable.
    /// </summary>
    [Serializable]
    public enum SceneGroupType
    {
        None,
        ActiveScene, //the scene init before application start to run
        InitScene, //the scene for loading and initilizing data and functions 
        TrafficScene, //the scene for checkding login and synchronize
        LogicScene, //the scene for handling the game logic and session
    }
}
