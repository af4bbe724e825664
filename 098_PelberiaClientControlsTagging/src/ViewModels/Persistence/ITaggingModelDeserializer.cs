/*
 * Asynchronously builds a TaggingCanvasModel from either a stream or string data.
 */
using System.IO;
using System.Threading.Tasks;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

public interface ITaggingModelDeserializer
{
    Task<TaggingCanvasModel> Deserialize(Stream stream);

    Task<TaggingCanvasModel> Deserialize(string data);
}
