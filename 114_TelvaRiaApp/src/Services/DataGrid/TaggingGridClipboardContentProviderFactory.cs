/*
 * Picks a clipboard content provider by report set key: only the exact, case-sensitive key "Games"
 * gets the games provider, and any other key, null included, gets the default one.
 */
namespace TelvaRia.App.Services.DataGrid
{
    public class TaggingGridClipboardContentProviderFactory : ITaggingGridClipboardContentProviderFactory
    {
        private const string GameReportSetKey = "Games";

        public IDataGridClipboardContentProvider GetContentProvider(string reportSetKey)
        {
            if (reportSetKey == GameReportSetKey)
            {
                return new TaggingGridClipboardGamesContentProvider();
            }

            return new TaggingGridClipboardDefaultContentProvider();
        }
    }
}
