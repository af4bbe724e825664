namespace Pelberia.Baseball.Data.Provider
{
    /// <summary>
    /// Marks a data provider that reads and writes the local (offline) store.
    /// </summary>
    public interface ILocalDataProvider
    {
    }

    /// <summary>
    /// Marks a data provider that talks directly to the online service.
    /// </summary>
    public interface IWebDataProvider
    {
    }
}
