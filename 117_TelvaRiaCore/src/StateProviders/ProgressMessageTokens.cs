/*
 * Defines the messages sent on progress channels, plus a disposable token. Start and update
 * messages carry text and set IsInProgress to true. End messages carry only the operation id and
 * set it to false. GlobalProgressStateHolder pairs the messages by their shared OperationId.
 */
namespace TelvaRia.Core.StateProviders;

public abstract class ProgressMessageBase
{
    protected ProgressMessageBase(bool isInProgress, Guid operationId)
    {
        IsInProgress = isInProgress;
        OperationId = operationId;
    }

    public bool IsInProgress { get; }
    public Guid OperationId { get; }
}

// -----
// Start
// -----
public abstract class ProgressWithContentMessageBase : ProgressMessageBase
{
    public ProgressWithContentMessageBase(string message, Guid operationId) : base(true, operationId)
    {
        Message = message;
    }

    public string Message { get; }
}

public class StartProgressMessage : ProgressWithContentMessageBase
{
    public StartProgressMessage(string message, Guid operationId) : base(message, operationId)
    {
    }
}

public class UpdateProgressMessage : ProgressWithContentMessageBase
{
    public UpdateProgressMessage(string message, Guid operationId) : base(message, operationId)
    {
    }
}

// ---
// End
// ---
public class EndProgressMessage : ProgressMessageBase
{
    public EndProgressMessage(Guid operationId) : base(false, operationId)
    {
    }
}

public class ProgressOperationToken : IDisposable
{
    private Action _onDisposeCallback;

    public ProgressOperationToken(Guid operationId, Action onDisposeCallback)
    {
        // A null callback is rejected at construction.
        _onDisposeCallback = onDisposeCallback ?? throw new ArgumentNullException(nameof(onDisposeCallback));
        OperationId = operationId;
    }

    public Guid OperationId { get; }

    /// <summary>
    /// The callback runs at most once: the finally clears it even if the callback throws, so a
    /// second Dispose does nothing.
    /// </summary>
    public void Dispose()
    {
        try
        {
            _onDisposeCallback?.Invoke();
        }
        finally
        {
            _onDisposeCallback = null;
        }
    }
}
