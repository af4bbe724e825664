/*
 * Starts processes from a file name or full start info.
 */
using System.Diagnostics;

namespace TelvaRia.Core.Services;

public interface IProcessLauncher
{
    Process Start(string fileName, string arguments =null);
    Process Start(ProcessStartInfo startInfo);
}
