namespace Pelberia.Data;

/// <summary>
/// An operation that needs the service was asked for while offline.
/// </summary>
public class NotSupportedInOfflineModeException : NotSupportedException
{
    public NotSupportedInOfflineModeException(string message, string operation) : base(message)
    {
        Operation = operation;
    }

    /// <summary>
    /// The name of the operation that was refused.
    /// </summary>
    public string Operation { get; }
}
