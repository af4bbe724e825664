/*
 * Kinds of V3 upload; Unknown is the value when none is set.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public enum UploadType
    {
        Unknown,
        HlsAsset,
        VideoExpress
    }
}
