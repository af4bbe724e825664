/*
 * Logs each warning from an SC code window import at warning level through the static Serilog
 * logger, and does nothing when the window or its warning list is null or empty.
 */
using Pelberia.Client.Import.TelteVel.CodeWindow;

namespace Pelberia.Editor.ViewModel.Services.Tagging.Sc;

/// <summary>
/// Surfaces non-fatal SC import issues via Serilog.
/// </summary>
internal static class ScCodeWindowImportWarningReporter
{
    internal static void Report(ScCodeWindow? codeWindow)
    {
        if (codeWindow?.Warnings == null || codeWindow.Warnings.Count == 0)
            return;

        foreach (var warning in codeWindow.Warnings)
        {
            Serilog.Log.Warning("SC code window import: {ImportWarning}", warning);
        }
    }
}
