/*
 * Upload lifecycle of an entity file; None is the default value.
 */
namespace LanvaLix.Assets
{
    public enum UploadStatus
    {
        None,
        InProgress,
        Failed,
        Completed
    }
}
