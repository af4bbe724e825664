/*
 * Builds a placeholder pitch summary report from enum names rather than from pitch data. For each
 * OverallAndHand value it adds an overall row. It then takes a random run of pitch types, starting
 * after the first two PitchType names, and adds a row for each. Under each pitch-type row it adds
 * one row per PitchResult value, so the order of Results is hand, pitch type, result. The filter,
 * pitches and opponent selector go only to the base constructor.
 */
namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchSummary
{
    public class FakePitchSummaryReporting : FakeDataReport<Model.DataPanel.PitchSummaryReport>
    {
        public FakePitchSummaryReporting(Model.DataFilters.DataFilter filter, Model.Games.Pitch[] pitches, Func<Model.Games.Pitch, Model.Games.Player> opponentSelector)
            : base(filter, pitches, opponentSelector)
        {
        }

        public override Model.DataPanel.PitchSummaryReport GetReportFakeData()
        {
            var report = new Model.DataPanel.PitchSummaryReport(Filter);
            // The seed is the current tick count cast to int, so each call can produce a different
            // set of pitch types.
            var rnd = new Random((int)DateTime.Now.Ticks);
            foreach (var rows in Enum.GetNames(typeof(Model.DataPanel.PitchSummaryReportRow.OverallAndHand)))
            {
                var overall = new Model.DataPanel.PitchSummaryReportResult((Model.DataPanel.PitchSummaryReportRow.OverallAndHand)Enum.Parse(typeof(Model.DataPanel.PitchSummaryReportRow.OverallAndHand), rows), null);
                report.Results.Add(overall);
                // Next excludes its upper bound. For example, if PitchType had 12 names, the bound
                // would be 6 and count would be 3, 4 or 5.
                var count = rnd.Next(3, Helpers.Count(Enum.GetNames(typeof(Model.Games.PitchType))) / 2);
                // Skipping two names means the first two PitchType values never appear in the fake
                // data.
                foreach (var pitchType in Enum.GetNames(typeof(Model.Games.PitchType)).Skip(2).Take(count))
                {
                    var pitchTypeOverall = new Model.DataPanel.PitchSummaryReportResult((Model.DataPanel.PitchSummaryReportRow.OverallAndHand)Enum.Parse(typeof(Model.DataPanel.PitchSummaryReportRow.OverallAndHand), rows),
                        (Model.Games.PitchType)Enum.Parse(typeof(Model.Games.PitchType), pitchType), null);
                    report.Results.Add(pitchTypeOverall);

                    foreach (var desc in Enum.GetNames(typeof(Model.DataPanel.PitchSummaryReportRow.PitchResult)))
                    {
                        var result = new Model.DataPanel.PitchSummaryReportResult((Model.DataPanel.PitchSummaryReportRow.OverallAndHand)Enum.Parse(typeof(Model.DataPanel.PitchSummaryReportRow.OverallAndHand), rows),
                            (Model.Games.PitchType)Enum.Parse(typeof(Model.Games.PitchType), pitchType), (Model.DataPanel.PitchSummaryReportRow.PitchResult)Enum.Parse(typeof(Model.DataPanel.PitchSummaryReportRow.PitchResult), desc), null);
                        report.Results.Add(result);
                    }
                }
            }
            return report;
        }
    }
}
