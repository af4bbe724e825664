/*
 * Checks whether a DLL named by assemblyName, beside the executing assembly, can be opened for
 * reading, using a Polly policy that retries IOException after waits of 1, 2 and 5 seconds. The
 * file is opened with ReadWrite sharing and closed at once. A missing file raises
 * FileNotFoundException, an IOException, so it is retried too before the check gives false.
 */
using System.Reflection;
using Polly;

namespace Pelberia.Editor.Infrastructure.Utilities;

public static class AssemblyValidator
{
    public static bool CheckAssemblyValid(string assemblyName)
    {
        PolicyResult<bool> fileRetryPolicyResult =
            Policy.Handle<IOException>()
                .WaitAndRetry(new[]
                {
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(2),
                    TimeSpan.FromSeconds(5)
                })
                .ExecuteAndCapture(() =>
                {
                    // Opening is the whole test; the empty using block closes the handle straight
                    // away.
                    using (File.Open(
                        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!,
                            assemblyName + ".dll"),
                        FileMode.Open, FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                    }

                    return true;
                });
        // ExecuteAndCapture does not rethrow, so retries running out or any other exception shows
        // up here as a non-successful outcome.
        if (fileRetryPolicyResult.Outcome != OutcomeType.Successful)
        {
            return false;
        }

        return fileRetryPolicyResult.Result;
    }
}
