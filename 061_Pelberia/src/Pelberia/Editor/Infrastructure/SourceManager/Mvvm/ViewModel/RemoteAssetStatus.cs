namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

/// <summary>
/// Defines the status of a remote asset.
/// </summary>
public enum RemoteAssetStatus
{
    /// <summary>
    /// That the remote asset is not available.
    /// </summary>
    NotAvailable,

    /// <summary>
    /// That some of the remote asset is available.
    /// </summary>
    Partial,

    /// <summary>
    /// That some of the remote asset is available for download and is currently processing.
    /// </summary>
    PartialProcessing,

    /// <summary>
    /// That the remote asset is complete.
    /// </summary>
    Complete,

    /// <summary>
    /// That the remote asset is complete and is currently processing.
    /// </summary>
    CompleteProcessing,
}
