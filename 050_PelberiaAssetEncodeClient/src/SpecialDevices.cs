/*
 * Holds the RTMP and ZMQ special device names as string constants.
 */
namespace Pelberia.Asset.EncodeClient
{
    public static class SpecialDevices
    {
        public const string Rtmp = "RTMP";
        public const string Zmq = "ZMQ";
    }
}
