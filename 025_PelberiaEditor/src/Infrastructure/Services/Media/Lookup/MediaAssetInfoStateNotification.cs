/*
 * Carries one asset's lookup state together with a flag saying whether only its segments state
 * changed.
 */
namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    public class MediaAssetInfoStateNotification
    {
        public bool SegmentsStateOnlyChanged { get; set; }
        public MediaAssetInfoState State { get; set; }
    }
}
