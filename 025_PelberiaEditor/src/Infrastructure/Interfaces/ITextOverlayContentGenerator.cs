/*
 * Asynchronously generates text overlay files from content, an order index, a target path and the
 * content end time. Returns file names paired with start times.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface ITextOverlayContentGenerator
    {
        Task<IEnumerable<(string filename, TimeSpan startTime)>> GenerateTextOverlayContent(ITextOverlayContent content, int order, string path, TimeSpan contentEndTime);
    }
}
