/*
 * Reports this host to the local data layer as "Baseball", with the given environment, the
 * executing assembly's version and no legacy database.
 */
using System.Reflection;
using Pelberia.Data.Local;

namespace Pelberia.Baseball.Data.Offline;

internal sealed class HostVersionInfo(string environment) : IHostVersionInfo
{
    public string Host => "Baseball";
    public string Environment { get; } = environment;
    public Version Version => Assembly.GetExecutingAssembly().GetName().Version!;
    public bool UseLegacyDb => false;
}
