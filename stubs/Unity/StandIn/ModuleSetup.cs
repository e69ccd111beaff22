// Part of the Unity stand-in, with no Unity counterpart: wires the stand-in's parts together when
// its assembly loads, before any of it is used (prefab-aware Resources reader, scene/object model
// hooked into the player loop).
using System.Runtime.CompilerServices;

namespace StandIn
{
    internal static class ModuleSetup
    {
#pragma warning disable CA2255 // The stand-in is a library on purpose: it must be wired before first use.
        [ModuleInitializer]
        internal static void Initialize()
        {
            UnityEngine.Resources.JsonAssetReader = PrefabReader.ReadAsset;
            World.Install();
        }
#pragma warning restore CA2255
    }
}
