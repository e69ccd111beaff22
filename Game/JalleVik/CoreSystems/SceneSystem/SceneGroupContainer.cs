/*
 * Holds two string constants naming the cut-scene and gameplay scene groups.
 */
namespace JalleVik.CoreSystems.SceneSystem
{
    public static class SceneGroupContainer
    {
        public const string CutSceneGroupName = "CUT SCENE";

        public const string GameplayGroupName = "GAMEPLAY";
    }
}
