/*
 * Reads generic editor items: all of them, only those of one GenericItemType, or a single item by
 * its string id.
 */
using LanvaLix.Editor;

namespace Pelberia.Data.Queries;

public interface IDataGenericItemsProvider
{
    Task<IEnumerable<GenericItem>> GetAll(CancellationToken cancellation = default);
    Task<IEnumerable<GenericItem>> GetAllByType(GenericItemType type, CancellationToken cancellation = default);
    Task<GenericItem> GetById(string id, CancellationToken cancellation = default);
}
