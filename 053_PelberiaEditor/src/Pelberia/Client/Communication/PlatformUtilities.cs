/*
 * Hands a well-formed absolute URL to the operating system shell on a thread-pool task.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Pelberia.Client.Communication
{
    public static class PlatformUtilities
    {
        public static Task OpenUrlAsync(String url)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return Task.Run(() => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose());
            }
            // Relative or malformed input is ignored, and an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
