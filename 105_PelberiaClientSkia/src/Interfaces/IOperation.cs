namespace Pelberia.Client.Skia.Interfaces;

/// <summary>
/// Represents a generic operation in the system that supports mouse interaction processing and cancellation capability.
/// </summary>
public interface IOperation : IMouseInteractive
{
    /// <summary>
    /// Gets a value indicating whether the operation has finished its execution.
    /// </summary>
    /// <value>
    /// <c>true</c> if the operation has completed; otherwise, <c>false</c>.
    /// </value>
    bool IsFinished { get; }

    /// <summary>
    /// Cancels the operation, typically used when the user aborts the operation.
    /// </summary>
    void Cancel();
}
