/*
 * Picks a clipboard content provider for a given report set key.
 */
namespace TelvaRia.App.Services.DataGrid;

public interface ITaggingGridClipboardContentProviderFactory
{
    IDataGridClipboardContentProvider GetContentProvider(string reportSetKey);
}
