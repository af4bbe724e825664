/*
 * Operations annotation storing a camera stream URL string.
 */
namespace LanvaLix.Annotation
{
    public class VenueCameraUrlAnnotation : OperationsAnnotation
    {
        public string CameraStreamUrl { get; set; }
    }
}
