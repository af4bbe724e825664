namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

/// <summary>
/// How a live capture was started: in performance mode it records without a live preview.
/// </summary>
public record LiveCaptureOptions(bool StartCapturePerformanceMode);
