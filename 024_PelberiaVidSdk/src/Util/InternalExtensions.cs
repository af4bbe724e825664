/*
 * Helpers for child processes: a stdin write that swallows every failure, an awaitable wait for
 * exit, and a priority setting applied only on Windows with errors ignored.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Service.Common;

namespace Pelberia.Vid.Sdk.Util
{
    internal static class InternalExtensions
    {
        public static async Task TryWriteLineAsync(this StreamWriter stream, string line)
        {
            try
            {
                // Flushing after each line makes the child see the command at once; any failure is
                // swallowed, so awaiting this does not throw.
                await stream.WriteLineAsync(line);
                await stream.FlushAsync();
            }
            catch
            {
                // swallow
            }
        }
        
        public static async Task WaitForExitAsync(this Process p, int timeout=0)
        {
            // Blocks a thread-pool thread while waiting; a timeout of zero or less waits without
            // limit.
            await Task.Run(() => { if(timeout > 0) { p.WaitForExit(timeout); } else { p.WaitForExit(); }} );
        }

        public static void SetPriority(this Process p, ProcessPriorityClass? c)
        {
            try
            {
                if (c != null && OperatingSystem.IsWindows)
                {
                    p.PriorityClass = c.Value;
                }
            }
            catch {}
        }
    }
}
