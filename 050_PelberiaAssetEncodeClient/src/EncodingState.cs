/*
 * Lifecycle of a monitored process, from not started through encoding to stopped or completed.
 */
namespace Pelberia.Asset.EncodeClient
{
    public enum EncodingState
    {
        NotStarted,
        Encoding,
        Stopped,
        Completed
    }
}
