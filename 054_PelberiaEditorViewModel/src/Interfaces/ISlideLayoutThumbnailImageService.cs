/*
 * Gets or creates a thumbnail, returned as a string, from a slide template id and its data, and
 * deletes it by id.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ISlideLayoutThumbnailImageService
    {
        Task<string> GetOrCreate(Guid templateId, string templateDataJson);

        void Delete(Guid templateId);
    }
}
