/*
 * Builds a placeholder baserunning report for the filter, with one data-less result per enum row.
 */
using System.Collections.Generic;

using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Baserunning
{
	public class FakeBaserunningReporting : FakeDataReport<BaserunningReport>
	{
		public FakeBaserunningReporting(DataFilter _filter, Pitch[] _pitches, System.Func<Pitch, Player> _opponentSelector)
			: base(_filter, _pitches, _opponentSelector)
		{
		}

		public override BaserunningReport GetReportFakeData()
		{
			var report = new BaserunningReport(Filter);

			// Row names come from the enum, so a new row adds a result; the name that -1 converts
			// to is passed to be excluded.
			foreach (string rowName in Helpers.Except(System.Enum.GetNames(typeof(BaserunningReportGeneral.BaserunningReportRow)), new List<string>() { ((BaserunningReportGeneral.BaserunningReportRow)(-1)).ToString() }.ToArray()))
			{
				// Parsing the name back recovers the enum value, and null leaves the row empty.
				var result = new BaserunningReportResult((BaserunningReportGeneral.BaserunningReportRow)System.Enum.Parse(typeof(BaserunningReportGeneral.BaserunningReportRow), rowName), null);
				report.Results.Add(result);
			}

			return report;
		}
	}
}
