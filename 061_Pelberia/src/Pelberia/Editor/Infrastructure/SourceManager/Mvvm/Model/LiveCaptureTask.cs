namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

/// <summary>
/// A live capture running (or paused) on an asset. A record, so two reports of the same captures
/// compare equal and the state service stays silent.
/// </summary>
public record LiveCaptureTask(string AssetId, LiveCaptureOptions LiveCaptureOptions);
