/*
 * Callback signature delivering a log message together with its LogMessageType flag.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void MessageLoggedDelegate(LogMessageType type, string message);
}
