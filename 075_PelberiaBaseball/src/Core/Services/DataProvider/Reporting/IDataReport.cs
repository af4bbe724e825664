/*
 * Asynchronous report source. It returns the report data and, for a given result and column, the
 * pitch video assets.
 */
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting;

public interface IDataReport
{
	Task<IReportData> GetReport();
	Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column);
}
