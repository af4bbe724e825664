/*
 * Opens a database proxy for a path and an app suffix, in either read or write mode.
 */
namespace Pelberia.Data.Local;

public interface IDatabaseProxyFactory
{
    IDatabaseProxy Create(string dbPath, string appSuffix, ConnectionMode connectionMode);
}
