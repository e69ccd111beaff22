/*
 * Initialization status values: invalid, in progress, succeeded or failed.
 */
namespace JalleVik.CoreSystems.Init
{
    public enum EInitStatus
    {
        INVALID,
        INITING,
        SUCCESSED,
        FAILED
    }
}
