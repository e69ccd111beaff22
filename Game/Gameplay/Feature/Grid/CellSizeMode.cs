/*
 * Two grid cell sizing choices: a fixed size, or fitted to the camera.
 */
namespace Gameplay.Feature.Grid
{
    public enum CellSizeMode
    {
        Fixed = 0,
        FitToCamera = 1,
    }
}
