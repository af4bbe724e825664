/*
 * Formats headers and rows into CSV text in memory, then writes the text as one file and returns
 * that file's full path.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;
using Pelberia.Client;

namespace Pelberia.Editor.Services.Content.Export
{
    public class CsvFileWriter
    {
        private readonly IFileSystemHelper _fileSystemHelper;

        public CsvFileWriter(IFileSystemHelper fileSystemHelper)
        {
            _fileSystemHelper = fileSystemHelper;
        }
        
        public async Task<string> Write(string path, string fileName, IEnumerable<string> headers, IEnumerable<IEnumerable<object>> items,  CultureInfo cultureInfo, CancellationToken token)
        {
            var csvIssueLog = await CsvFormatter.Format(headers, items, cultureInfo);
            
            // Cancellation is checked only after formatting is done. If the token is canceled, no
            // file is written.
            token.ThrowIfCancellationRequested();

            var exportedFullFileName = Path.Combine(path, fileName);
            await _fileSystemHelper.WriteAllTextAsync(exportedFullFileName, csvIssueLog);

            return exportedFullFileName;
        }
    }
}
