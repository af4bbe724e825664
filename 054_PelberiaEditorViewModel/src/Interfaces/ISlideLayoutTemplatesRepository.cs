using DynamicData;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Saved slide layout templates, identified by id.
    /// </summary>
    public interface ISlideLayoutTemplatesRepository
    {
        IObservable<IChangeSet<SlideLayoutTemplateItem>> Connect();

        /// <returns>
        /// All the slide template items found and returned in a non-modifiable collection.
        /// </returns>
        IReadOnlyCollection<SlideLayoutTemplateItem> GetItems();

        /// <summary>
        /// The slide id becomes the template id; the layout is stored as JSON.
        /// </summary>
        Task Add(Guid slideId, string title, string templateDataJson);

        /// <summary>
        /// Several templates can be removed in one call.
        /// </summary>
        Task Remove(params Guid[] ids);

        /// <summary>
        /// Marks the template as recently used.
        /// </summary>
        Task MarkAsRecent(Guid templateId);
    }
}
