// Stand-in for UnityEngine.Object.Instantiate: copies a GameObject hierarchy (or the hierarchy of
// a component, returning the copy's matching component), a ScriptableObject, or another asset.
// The copying is done by StandIn.Cloner.
namespace UnityEngine
{
    public partial class Object
    {
        /// <summary>A copy named "(Clone)" at the original's world position, in the active scene.</summary>
        public static Object Instantiate(Object original) => StandIn.Cloner.Instantiate(original, null, false, null, null);

        /// <summary>A copy under parent keeping the original's local position, rotation and scale.</summary>
        public static Object Instantiate(Object original, Transform parent) => StandIn.Cloner.Instantiate(original, parent, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            StandIn.Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            StandIn.Cloner.Instantiate(original, null, false, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            StandIn.Cloner.Instantiate(original, parent, false, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);
    }
}
