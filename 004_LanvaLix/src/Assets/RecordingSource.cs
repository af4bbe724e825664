/*
 * Recording origins; the default value is GameCaptureHD, not Unknown or None.
 */
namespace LanvaLix.Assets
{
    public enum RecordingSource
    {
        GameCaptureHD,
        ImportMP4,
        Unknown,
        TeltevelPackage,
        All,
        Live,
        Import,
        Spectrum,
        Stats,
        FourK,
        None
    }
}
