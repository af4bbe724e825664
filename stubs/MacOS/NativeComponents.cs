// Plain stand-in for NativeComponents, the Editor's macOS native helper library (capture
// permissions, crash logging, the OS version), which is not in this tree and only loads on macOS.
// The Editor's macOS layer (016) calls these members on macOS only; here they throw
// PlatformNotSupportedException.
using System;

namespace NativeComponents
{
    public enum AuthorizationStatus
    {
        NotDetermined,
        Restricted,
        Denied,
        Authorized
    }

    /// <summary>Receives the answer to a capture permission request.</summary>
    public abstract class AuthorizationCallback
    {
        public abstract void Invoke(AuthorizationStatus status);
    }

    public class PermissionManager
    {
        public void TryToAuthorizeForVideoAccess(AuthorizationCallback callback) => throw Error();
        public void TryToAuthorizeForAudioAccess(AuthorizationCallback callback) => throw Error();

        internal static PlatformNotSupportedException Error() => new("NativeComponents is available on macOS only");
    }

    public static class NativeComponentsManaged
    {
        public static bool IsOperatingSystemAtLeastVersion(int major, int minor) => throw PermissionManager.Error();
        public static string GetOperatingSystemVersion() => throw PermissionManager.Error();
    }

    public static class CrashLogger
    {
        public static void Initialize(string crashLogPath, string stdErrorLogPath) => throw PermissionManager.Error();
    }
}
