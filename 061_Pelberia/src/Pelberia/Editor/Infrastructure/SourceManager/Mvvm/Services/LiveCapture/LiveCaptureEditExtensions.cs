using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Model.Extensions;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;

/// <summary>
/// Provides extension methods for <see cref="CustomerEdit"/> related to live capture functionality.
/// </summary>
public static class LiveCaptureEditExtensions
{
    /// <summary>
    /// Determines whether the specified edit contains any assets that are associated with an active live capture task.
    /// </summary>
    /// <param name="edit">
    /// The <see cref="CustomerEdit"/> to check for live capture associations. Cannot be <see langword="null"/>.
    /// </param>
    /// <param name="liveCaptureTasks">
    /// A list of <see cref="LiveCaptureTask"/> instances representing active live capture tasks. If <see langword="null"/> or empty, the method returns <see langword="false"/>.
    /// </param>
    /// <returns>
    /// <see langword="true"/> if the edit contains at least one asset that is associated with a live capture task; otherwise, <see langword="false"/>.
    /// </returns>
    public static bool ContainsLiveCapture(this CustomerEdit edit, List<LiveCaptureTask> liveCaptureTasks)
    {
        // Null arguments or an empty task list short-circuit to false instead of throwing.
        if (edit == null || liveCaptureTasks == null || !liveCaptureTasks.Any())
            return false;

        // Asset IDs are materialised once so each task is checked against a list rather than
        // re-reading the edit's assets.
        var assets = edit.GetAssets().Select(asset => asset.AssetID).ToList();
        return liveCaptureTasks.Any(liveCapture => assets.Any(asset => asset == liveCapture.AssetId));
    }
}
