/*
 * Turns grid rows into CSV text for the clipboard: a header line from the row builder, then one
 * line per row. OfType keeps only rows of type TRow and skips the rest without error. For each
 * row, the same CsvRowBuilder is first configured with the report view option and then asked for
 * that row's values. Lines are joined with AppendLine.
 */
using Pelberia;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelvaRia.App.Utilities;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Services.DataGrid
{
    public class TaggingGridClipboardContentProviderBase<TRow> : IDataGridClipboardContentProvider
    {
        private readonly CsvRowBuilder<TRow> _csvRowBuilder;

        public TaggingGridClipboardContentProviderBase(CsvRowBuilder<TRow> csvRowBuilder)
        {
            _csvRowBuilder = csvRowBuilder;
        }

        public string GetContent(IReadOnlyCollection<object> rows, ReportsViewOption reportsViewOption)
        {
            var contentBuilder = new StringBuilder();
            contentBuilder.AppendLine(GetHeader());

            rows
                .OfType<TRow>()
                .DoNow(row => contentBuilder.AppendLine(GetRowValues(row, reportsViewOption)));

            return contentBuilder.ToString();
        }

        private string GetHeader() =>
            _csvRowBuilder.GetHeaderRowValues();

        private string GetRowValues(TRow row,
            ReportsViewOption reportsViewOption) =>
            _csvRowBuilder
                .Use(reportsViewOption)
                .GetRowValues(row);
    }
}
