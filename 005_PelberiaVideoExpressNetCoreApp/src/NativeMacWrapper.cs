using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Pelberia.VideoExpress.App.Views;

namespace Pelberia.VideoExpress.NetCoreApp;

/// <summary>
/// Thin managed entry points over the native library; the P/Invoke declarations resolve only on
/// macOS, where Program calls them.
/// </summary>
internal static class NativeMacWrapper
{
    [DllImport("libvideoexpress")]
    public static extern void prevent_app_nap();

    [DllImport("libvideoexpress")]
    public static extern void cleanup_before_exit();

    internal static void PreventAppNap()
    {
        prevent_app_nap();
    }

    internal static void CleanupBeforeExit()
    {
        cleanup_before_exit();
    }

    /// <summary>
    /// Defers the Sparkle update check until the main window is both open and active.
    /// </summary>
    internal static void InitializeSparkle<TMainWindow>()
        where TMainWindow : WindowBase
    {
        if (IsSparkleDisabled())
        {
            return;
        }

        // The flag and captured subscription make the handler act at most once, on the first
        // activation of any MainWindow.
        bool isSparkleInitiated = false;
        IDisposable? subscription = null;
        // Assigned before any activation can fire, so the handler always sees a non-null
        // subscription when it disposes it.
        subscription = MainWindow.IsActiveProperty.Changed.AddClassHandler<MainWindow>(
            (w, e) =>
            {
                if (isSparkleInitiated)
                {
                    return;
                }

                // Deactivation events carry false and are ignored so the check waits for the
                // window to become active.
                if (!Convert.ToBoolean(e.NewValue))
                {
                    return;
                }

                isSparkleInitiated = true;

                // Disposed inside lambda, therefore not using using-statement
                subscription?.Dispose();
                // Queued rather than run inline so the check happens after the activation change
                // finishes.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    SparkleMacWrapper.CheckForUpdates(true);
                }, DispatcherPriority.Normal);
            });
    }

    private static bool IsSparkleDisabled()
    {
        string[] args = Environment.GetCommandLineArgs();

        // Stops one short of the end because each match reads the following argument as its value;
        // a value that is not "true" or "false" does not disable the check.
        for (int i = 0; i < args.Length - 1; i++)
        {
            // Any argument containing "Sparkle" counts, e.g. "--Sparkle false" or "-enableSparkle
            // False" both disable the check.
            if (args[i].Contains("Sparkle", StringComparison.InvariantCultureIgnoreCase)
                && bool.TryParse(args[i + 1], out bool isEnabled) && !isEnabled)
            {
                Console.WriteLine("Sparkle disabled from command line.");
                return true;
            }
        }

        return false;
    }
}
