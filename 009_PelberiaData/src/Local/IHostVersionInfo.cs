using System;

namespace Pelberia.Data.Local;

/// <summary>
/// Describes the server this host targets.
/// </summary>
public interface IHostVersionInfo
{
    /// <summary>
    /// Identifies what server this host is equipped to.
    /// </summary>
    string Host { get; }

    /// <summary>
    /// Identifies what server environment this host is running against.
    /// </summary>
    string Environment { get; }

    /// <summary>
    /// Identifies what server version this host is equipped to.
    /// </summary>
    Version Version { get; }

    /// <summary>
    /// The indication whether we should use legacy BD, and if we point to the latest - should we migrate or not.
    /// </summary>
    public bool UseLegacyDb { get; }
}
