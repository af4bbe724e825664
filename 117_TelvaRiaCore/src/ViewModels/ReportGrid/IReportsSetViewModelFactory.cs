/*
 * Builds the report set view models asynchronously and returns them as a read-only collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public interface IReportsSetViewModelFactory
{
    Task<IReadOnlyCollection<ReportsSetViewModelBase>> GetReportsSets();
}
