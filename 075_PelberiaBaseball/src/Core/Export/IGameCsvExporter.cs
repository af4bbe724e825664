/*
 * Contract for CSV export: a file name, an asynchronous path picker, and an asynchronous writer to
 * a given path.
 */
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.Export;

public interface IGameCsvExporter {
   string FileName { get; }
   Task<string> SelectFilePath();
   Task ExportToCsvFile(string path);
}
