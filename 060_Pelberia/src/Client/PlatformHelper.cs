/*
 * Reports whether the process runs on macOS and, there, whether the CPU brand string returned by
 * sysctl names an Apple processor. Any failure to run the command or read its output gives false.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
// ReSharper disable SuggestBaseTypeForParameter

namespace Pelberia.Client;

public static class PlatformHelper
{

    public static bool IsOsx => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    public static bool IsAppleM1Processor()
    {
        static string exec(string exe, string arguments)
        {
            using var p = Process.Start(new ProcessStartInfo(exe, arguments) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true })!;
            // The output is read only after the process exits and is returned whole, for the
            // caller to trim.
            p.WaitForExit();
            return p.StandardOutput.ReadToEnd();
        }

        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            Trace.WriteLine("IsAppleM1Processor will detect Apple M1 only on macOS");
            return false;
        }

        try
        {
            var processor = exec("sysctl", "-n machdep.cpu.brand_string").Trim() ?? "";
            // Matching is a case-insensitive prefix test against either of the two listed brands.
            var result = new[] { "Apple", "VirtualApple" }.Any(v => processor.StartsWith(v, StringComparison.OrdinalIgnoreCase));
            Trace.WriteLine($"IsAppleM1Processor cpu: {processor}, result -> {result}");
            return result;
        }
        catch (Exception ex)
        {
            Trace.WriteLine("IsAppleM1Processor Error: " + ex.Message);
            return false;
        }
    }
}
