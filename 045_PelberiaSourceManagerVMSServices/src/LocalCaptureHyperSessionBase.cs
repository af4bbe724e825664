/*
 * Shared surface for capture sessions. Subclasses write the encoding state, complete _tcs with the
 * process error or null, push memory samples and raise preview URLs. Callers read State, await
 * Task, subscribe to MemoryUsage and reach the Monitor.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.Vid.Sdk.Model.Common;

namespace Pelberia.SourceManager.VMS.Services;

public abstract class LocalCaptureHyperSessionBase
{
    /// <summary>
    /// Volatile because monitor event handlers write it while State reads it, possibly on different
    /// threads.
    /// </summary>
    protected volatile EncodingState _state;
    
    public abstract void StartProcess();
    public abstract Task Disconnect();
    
    protected TaskCompletionSource<Error?> _tcs = new();

    public event EventHandler<IPreviewUrlsSet?>? PreviewUrlsCreated;

    protected readonly Subject<ulong> MemoryUsageSubject = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalCaptureHyperSessionBase"/> class.
    /// </summary>
    protected LocalCaptureHyperSessionBase()
    {
        _state = EncodingState.NotStarted;
    }

    protected void RaisePreviewUrlsChanged(IPreviewUrlsSet? urls)
    {
        PreviewUrlsCreated?.Invoke(this, urls);
    }
    
    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value>The state.</value>
    public EncodingState State => _state;

    /// <summary>
    /// Gets the task.
    /// </summary>
    /// <value>The task.</value>
    public Task<Error?> Task => _tcs.Task;
    /// <summary>
    /// AsObservable hides the subject, so subscribers cannot push values into it.
    /// </summary>
    public IObservable<ulong> MemoryUsage => MemoryUsageSubject.AsObservable();
    /// <summary>
    /// Stays null until a subclass constructor assigns it.
    /// </summary>
    public EncodeProcessMonitor Monitor { get; protected set; } = null!;
}
