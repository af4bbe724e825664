/*
 * Declares create, update and delete operations on generic items, each offered for a single item
 * and for a sequence; deletion takes ids rather than items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Data.Commands;

public interface IDataGenericItemsCommands
{
    Task Create(GenericItem genericItem);

    Task Create(IEnumerable<GenericItem> genericItems);

    Task Update(GenericItem genericItem);

    Task Update(IEnumerable<GenericItem> genericItems);

    Task Delete(IEnumerable<string> genericItemIds);

    Task Delete(string genericItemId);
}
