/*
 * Error codes for an RTMP stream; NoError is zero, the default value.
 */
namespace LanvaLix.Encode
{
    public enum RtmpError
    {
        NoError,
        UnhandledException,
        InvalidKey,
        InvalidAssetId,
        StreamClaimed
    }
}
