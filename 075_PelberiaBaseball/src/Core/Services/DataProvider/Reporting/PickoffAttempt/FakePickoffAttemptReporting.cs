/*
 * Supplies a placeholder pickoff-attempt report. The constructor only forwards the filter, pitches
 * and opponent selector to the base class, and GetReportFakeData builds one empty result per
 * PickoffAttemptRow name without reading the pitches.
 */
using System;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PickoffAttempt;

public class FakePickoffAttemptReporting : FakeDataReport<PickoffAttemptReport>
{
    public FakePickoffAttemptReporting(
        DataFilter filter,
        Pitch[] pitches,
        Func<Pitch, Player> opponentSelector)
        : base(filter, pitches, opponentSelector)
    {
    }

    public override PickoffAttemptReport GetReportFakeData()
    {
        PickoffAttemptReport report = new PickoffAttemptReport(Filter);
        foreach (var name in Enum.GetNames(typeof(PickoffAttemptRow)))
        {
            // Each row gets a null report id, and no counts are set here.
            var result = new PickoffAttemptReportResult((PickoffAttemptRow)Enum.Parse(typeof(PickoffAttemptRow), name), null);
            report.Results.Add(result);
        }

        return report;
    }
}
