using Serilog;

namespace Pelberia.Editor.App.AppCode;

public static class MutexHelper
{
    /// <summary>
    /// Attempts to create a mutex.
    /// </summary>
    /// <param name="mutexName">Name of the mutex.</param>
    /// <param name="ownsMutex">true if the mutex was created, or false if the named mutex already existed.</param>
    public static Mutex? TryCreateMutex(string mutexName, out bool ownsMutex)
    {
        return TryCreateMutex(mutexName, false, out ownsMutex);
    }

    private static Mutex? TryCreateMutex(string mutexName, bool isRetry, out bool ownsMutex)
    {
        try
        {
            // Requests initial ownership; ownsMutex is false when another process already created
            // this name.
            return new Mutex(true, mutexName, out ownsMutex);
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Can't create mutex. IsSingleInstance check might not work. IsRetry {Retry}", isRetry);

            // The second failure gives up and reports ownership, so the app starts without the
            // single-instance guard.
            if (isRetry)
            {
                // Failed to create mutex but don't block the application.
                ownsMutex = true;
                return null;
            }

            // may be left over lock file from a crash
            TryDeleteMutex(mutexName);

            // Only one retry: isRetry is true here, so recursion stops after this call.
            return TryCreateMutex(mutexName, true, out ownsMutex);
        }
    }

    private static void TryDeleteMutex(string mutexName)
    {
        try
        {
            // Only the part after the last backslash names the files, e.g. "Global\\X" becomes
            // "X".
            File.Delete($"/private/tmp/.dotnet/lockfiles/global/{mutexName.Split("\\").Last()}");
            File.Delete($"/private/tmp/.dotnet/shm/global/{mutexName.Split("\\").Last()}");
        }
        catch (Exception e)
        {
            Log.Error(e, "Can't delete mutex file");
        }
    }
}
