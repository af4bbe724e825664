using System.Runtime.CompilerServices;

namespace Pelberia.Baseball;

/// <summary>
/// The log calls of the baseball client pass the message's values one by one after the message
/// (and the error first, without an area, from the charts); they go to the shared log of
/// <see cref="System.Extensions"/> as its argument array. A single array value is that array.
/// The shared log is called by its class name: as an extension call from here it would find these
/// overloads first (T0 taking the argument array, T1 the caller) and call itself without end.
/// </summary>
public static class LogArgsExtensions
{
    private static object[] Args(params object[] values) => values.Length == 1 && values[0] is object[] array ? array : values;

    public static void LogInformation<T0>(this object source, string area, string message, T0 a0, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogInformation(source, area, message, Args(a0), caller);
    public static void LogInformation<T0, T1>(this object source, string area, string message, T0 a0, T1 a1, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogInformation(source, area, message, Args(a0, a1), caller);
    public static void LogInformation<T0, T1, T2>(this object source, string area, string message, T0 a0, T1 a1, T2 a2, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogInformation(source, area, message, Args(a0, a1, a2), caller);
    public static void LogInformation<T0, T1, T2, T3>(this object source, string area, string message, T0 a0, T1 a1, T2 a2, T3 a3, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogInformation(source, area, message, Args(a0, a1, a2, a3), caller);
    public static void LogInformation<T0, T1, T2, T3, T4>(this object source, string area, string message, T0 a0, T1 a1, T2 a2, T3 a3, T4 a4, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogInformation(source, area, message, Args(a0, a1, a2, a3, a4), caller);
    public static void LogInformation<T0, T1, T2, T3, T4, T5>(this object source, string area, string message, T0 a0, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogInformation(source, area, message, Args(a0, a1, a2, a3, a4, a5), caller);

    public static void LogWarning<T0>(this object source, string area, string message, T0 a0, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogWarning(source, area, message, Args(a0), caller);
    public static void LogWarning<T0, T1>(this object source, string area, string message, T0 a0, T1 a1, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogWarning(source, area, message, Args(a0, a1), caller);
    public static void LogWarning<T0, T1, T2>(this object source, string area, string message, T0 a0, T1 a1, T2 a2, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogWarning(source, area, message, Args(a0, a1, a2), caller);

    public static void LogWarning<T0, T1>(this object source, string area, Exception error, string message, T0 a0, T1 a1, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogWarning(source, area, error, message, Args(a0, a1), caller);

    public static void LogError<T0>(this object source, string area, Exception error, string message, T0 a0, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogError(source, area, error, message, Args(a0), caller);
    public static void LogError<T0, T1>(this object source, string area, Exception error, string message, T0 a0, T1 a1, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogError(source, area, error, message, Args(a0, a1), caller);
    public static void LogError<T0, T1, T2>(this object source, string area, Exception error, string message, T0 a0, T1 a1, T2 a2, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogError(source, area, error, message, Args(a0, a1, a2), caller);

    /// <summary>An error without an area is logged under the source's own name.</summary>
    public static void LogError(this object source, Exception error, string message, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogError(source, source.GetType().Name, error, message, null, caller);

    public static void LogWarning(this object source, Exception error, string message, [CallerMemberName] string caller = null)
        => global::System.Extensions.LogWarning(source, source.GetType().Name, error, message, null, caller);
}
