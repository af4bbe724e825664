/*
 * Streams recently opened items as DynamicData change sets and reopens a chosen item.
 */
using DynamicData;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IRecentlyOpenItemsService
    {
        void Reopen(RecentlyOpenItem item);
        IObservable<IChangeSet<RecentlyOpenItem>> Connect();
    }
}
