/*
 * Starts operating-system processes through Process.Start, from a file name with optional
 * arguments or from a full start-info object.
 */
using System.Diagnostics;

namespace TelvaRia.Core.Services;

public class ProcessLauncher : IProcessLauncher
{
    public Process Start(string fileName, string? arguments = null)
    {
        return arguments is null ? Process.Start(fileName) : Process.Start(fileName, arguments)!;
    }

    public Process Start(ProcessStartInfo startInfo)
    {
        return Process.Start(startInfo)!;
    }
}
