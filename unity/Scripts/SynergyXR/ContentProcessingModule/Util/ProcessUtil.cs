using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SynergyXR.ContentProcessingModule.Util
{
    public static class ProcessUtil
    {
        /// <summary>
        /// Runs a tool and waits for it, at most timeoutMs: whether it ran and exited with 0, and
        /// what it wrote to its output and error streams. A tool that can't start or runs too long
        /// (it is killed) is a failure.
        /// </summary>
        public static async Task<(bool successful, string stdOut, string stdErr)> Execute(string fileName, string arguments, int timeoutMs)
        {
            try
            {
                using var process = new Process
                {
                    StartInfo = new ProcessStartInfo(fileName, arguments)
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    }
                };
                process.Start();
                var stdOut = process.StandardOutput.ReadToEndAsync();
                var stdErr = process.StandardError.ReadToEndAsync();
                var exited = process.WaitForExitAsync();
                if (await Task.WhenAny(exited, Task.Delay(timeoutMs)) != exited)
                {
                    process.Kill(true);
                    return (false, await stdOut, "Timed out after " + timeoutMs + " ms\n" + await stdErr);
                }
                return (process.ExitCode == 0, await stdOut, await stdErr);
            }
            catch (Exception e)
            {
                return (false, "", e.Message);
            }
        }
    }
}
