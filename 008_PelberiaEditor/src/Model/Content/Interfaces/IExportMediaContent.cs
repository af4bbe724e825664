/*
 * Exportable content that is backed by a media file, whose path GetMediaPath returns.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IExportMediaContent : IExportContent
{
    string GetMediaPath();
}
