/*
 * Generates a placeholder bunt-attempts report that holds only the row skeleton and no statistics:
 * for each attempt type, one row for the type followed by one row per outs value. The filter,
 * pitches and opponent selector go to the FakeDataReport base, and this method reads only the
 * filter.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using System;
using System.Linq;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BuntAttempts
{
    internal class FakeBuntAttemptsReporting : FakeDataReport<BuntAttemptsReport>
    {
        public FakeBuntAttemptsReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) : base(filter, pitches, opponentSelector) { }

        public override BuntAttemptsReport GetReportFakeData()
        {
            BuntAttemptsReport report = new BuntAttemptsReport(Filter);
            // Every row type except None gets rows.
            var buntAttemptsRows = Enum.GetNames(typeof(BuntAttemptsRowGeneral.BuntAttemptsRow)).Except(new[] { BuntAttemptsRowGeneral.BuntAttemptsRow.None.ToString() });
            // Names come from Enum.GetNames, so rows follow the enum's value order. With A attempt
            // types and O outs values, None excluded from both, the report has A × (1 + O) rows;
            // for example, 3 and 3 give 12.
            foreach (var bunt in buntAttemptsRows)
            {
                // The one-argument constructor makes the attempt-type row that has no outs value.
                BuntAttemptsReportResult tv = new BuntAttemptsReportResult((BuntAttemptsRowGeneral.BuntAttemptsRow)Enum.Parse(typeof(BuntAttemptsRowGeneral.BuntAttemptsRow), bunt));
                report.Results.Add(tv);
                // None is excluded, so each attempt type gets only the per-out rows plus the row
                // added just above.
                var buntOutRows = Enum.GetNames(typeof(BuntAttemptsRowGeneral.OutsRow)).Except(new[] { BuntAttemptsRowGeneral.OutsRow.None.ToString() });
                foreach (var project in buntOutRows)
                {
                    // Both names are parsed back to enum values, pairing the current attempt type
                    // with one outs value.
                    BuntAttemptsReportResult brpj = new BuntAttemptsReportResult((BuntAttemptsRowGeneral.BuntAttemptsRow)Enum.Parse(typeof(BuntAttemptsRowGeneral.BuntAttemptsRow), bunt), (BuntAttemptsRowGeneral.OutsRow)Enum.Parse(typeof(BuntAttemptsRowGeneral.OutsRow), project));
                    report.Results.Add(brpj);
                }
            }
            return report;
        }
    }
}
