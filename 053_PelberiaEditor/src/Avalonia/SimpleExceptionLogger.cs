using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Pelberia.Editor.Avalonia;

/// <summary>
/// Simple crash logger that doesn't require configuration.
/// Logs to a predictable location for easy debugging.
/// </summary>
public static class SimpleExceptionLogger
{
    private static string _crashLogFile;

    /// <summary>
    /// Initialize the crash logger and hook into app exceptions.
    /// </summary>
    public static void Initialize()
    {
        try
        {
            // Set crash log location based on platform: user profile on macOS, documents elsewhere
            var folder = RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
                ? Environment.SpecialFolder.UserProfile
                : Environment.SpecialFolder.Personal;
            // The log file name is fixed, so every run writes to the same path.
            _crashLogFile = Path.Combine(Environment.GetFolderPath(folder), "PelberiaEditorStartup.log");

            // Clear old log on startup
            if (File.Exists(_crashLogFile))
            {
                // Deleted on each start, so the file only ever holds crashes from the latest run.
                File.Delete(_crashLogFile);
            }

            // Hook unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                try
                {
                    var sb = new StringBuilder();
                    sb.AppendLine($"{DateTime.Now}");
                    sb.AppendLine($"{(e.IsTerminating ? "Terminating" : "Non-Terminating")}");
                    
                    if (e.ExceptionObject is Exception ex)
                    {
                        sb.AppendLine($"{ex.GetType()}");
                        sb.AppendLine($"{ex.Message}");
                        sb.AppendLine($"{ex.StackTrace}");
                    }

                    // Appends rather than overwrites, so several non-terminating exceptions in one
                    // run are all kept.
                    File.AppendAllText(_crashLogFile, sb.ToString());
                }
                catch
                {
                    // If logging fails, there's nothing we can do
                }
            };
        }
        catch
        {
            // If initialization fails, continue without crash logging
        }
    }

    /// <summary>
    /// Manually log an exception if needed.
    /// </summary>
    public static void LogException(Exception ex)
    {
        // If Initialize failed or was never called, the path is null, the write throws, and the
        // exception is silently dropped.
        try
        {
            var sb = new StringBuilder();
            sb.AppendLine($"{DateTime.Now}");
            sb.AppendLine($"Exception");
            sb.AppendLine($"{ex.GetType()}");
            sb.AppendLine($"{ex.Message}");
            sb.AppendLine($"{ex.StackTrace}");
            File.AppendAllText(_crashLogFile, sb.ToString());
        }
        catch
        {
            // If logging fails, there's nothing we can do
        }
    }
}
