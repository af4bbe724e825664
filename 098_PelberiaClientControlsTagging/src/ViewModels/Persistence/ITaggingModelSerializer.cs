/*
 * Writes a tagging element tree to a stream, along with a root id and title.
 */
using System.IO;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

public interface ITaggingModelSerializer
{
    void Serialize(Stream stream, ITaggingElement root, string rootId, string title);
}
