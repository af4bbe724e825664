/*
 * Keeps recent image slides: Connect returns a DynamicData change set stream, and adding, removing
 * and retitling slides are async.
 */
using DynamicData;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IRecentImageSlidesService
    {
        IObservable<IChangeSet<RecentImageSlide>> Connect();

        Task Add(params RecentImageSlide[] recentImageSlides);

        Task Remove(params RecentImageSlide[] recentImageSlides);

        Task UpdateTitle(RecentImageSlide recentImageSlide, string newTitle);
    }
}
