/*
 * Empty abstract base of HyperAsset and MediaFile, so a VideoAngle can hold either.
 */
using LanvaLix.Sport;

namespace LanvaLix.Assets
{
    public abstract class VideoSource
    {
    }
}
