/*
 * A single ClearCache call, shared by IDataProvider and the possession, tags and teams caches.
 */
namespace TelvaRia.Model.Services;

public interface ICache
{
    void ClearCache();
}
