/*
 * A team-grouped ReportDetailsProvider that turns every request away. IsValidRequest returns false
 * for any row, and GetRowSpecificFilter throws NotSupportedException, so no row filter is ever
 * produced through this type.
 */
using System;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting
{
    public class DisabledReportDetailsProvider : ReportDetailsProvider
    {
        /// <summary>
        /// Only forwards the facade to the base, with team grouping fixed.
        /// </summary>
        public DisabledReportDetailsProvider(
            IReportProviderFacade reportProviderFacade)
            : base(reportProviderFacade, ExpressionGrouping.Team)
        {
        }

        protected override IDataFilter GetRowSpecificFilter(IReportRow reportRow, TeamFilter teamFilter)
        {
            throw new NotSupportedException();
        }

        protected override bool IsValidRequest(IReportRow reportRow)
        {
            return false;
        }
    }
}
