using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// Stores bulk text overlays in memory (<see cref="TextOverlayModelV2"/>), and tracks if changed (<see cref="EditBulkTextOverlaysProvider"/>).
/// </summary>
public interface IBulkTextOverlayService
{
    /// <summary>
    /// Gets the current provider, increments the reference counter.
    /// </summary>
    EditBulkTextOverlaysProvider GetProviderAndIncrementCounter(string editId);

    /// <summary>
    /// Gets or creates a new provider, increments the reference counter.
    /// </summary>
    EditBulkTextOverlaysProvider GetOrCreateProviderAndIncrementCounter(CustomerEditState edit);

    /// <summary>
    /// Disposes off the provider if no references are held.
    /// </summary>
    void TryReleaseProvider(string editId);
}
