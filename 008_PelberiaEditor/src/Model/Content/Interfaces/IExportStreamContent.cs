/*
 * Exportable content that is identified by a stream asset id instead of a file path.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IExportStreamContent : IExportContent
{
    string AssetID { get; }
}
