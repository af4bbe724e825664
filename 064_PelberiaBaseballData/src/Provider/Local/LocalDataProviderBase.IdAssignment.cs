using Pelberia.Data.OfflineSupport;
using LanvaLix;

namespace Pelberia.Baseball.Data.Provider.Local;

public abstract partial class LocalDataProviderBase<T>
{
    /// <summary>
    /// Runs before every insert and update: an entity without an id gets a new one from the id
    /// factory; an id that is already set is kept. Overrides add their own checks and ids.
    /// </summary>
    protected virtual void Prepare(IEnumerable<T> entities)
    {
        foreach (var entity in entities)
        {
            if (string.IsNullOrEmpty(entity.Id))
            {
                entity.Id = _idFactory.CreateId();
            }
        }
    }
}
