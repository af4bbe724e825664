using System;

namespace Pelberia.Client.Media.Core.Utilities.VideoInfo;

/// <summary>
/// Exception thrown when FFProbe fails
/// </summary>
public class FFProbeException : Exception
{
    public int ErrorCode { get; private set; }

    /// <summary>
    /// The exit code is appended to the message, e.g. "probe failed (exit code: 1)".
    /// </summary>
    public FFProbeException(int errCode, string message) : base($"{message} (exit code: {errCode})")
    {
        ErrorCode = errCode;
    }
}
