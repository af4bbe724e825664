/*
 * Asynchronously builds a report of the requested type for a data filter; the result may be null.
 */
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.Core.Services;

public interface IDataReportFactory {
   Task<IDataReport?> CreateReport(DataPanelReports reportType, DataFilter filter);
}
