/*
 * Tracking data file sources where None is 0 and so the default value.
 */
namespace LanvaLix.Operations.PlayerTracking.QaPipeline
{
    public enum TrackingDataFileType
    {
        None,
        CV,
        AutoQA,
        ManualQA,
    }
}
