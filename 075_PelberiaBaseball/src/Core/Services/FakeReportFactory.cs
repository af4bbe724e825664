/*
 * Builds a report object for a requested report type by looking up a constructor delegate in a
 * static table and calling it with the caller's filter, pitches and opponent selector. The result
 * comes back as an already-completed task, so the work runs on the caller's thread. The table is
 * shared by every instance of the factory, and the constructor sets up no state of its own.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BallInPlay;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Baserunning;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BuntAttempts;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchCount;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PickoffAttempt;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiHitting;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiPitching;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchSummary;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateAppearance;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateDiscipline;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Throwing;

namespace Pelberia.Baseball.Core.Services
{
    internal class FakeReportFactory
    {
        /// <summary>
        /// Has no effect, since all lookup data lives in the static table.
        /// </summary>
        public FakeReportFactory()
        {
        }

        /// <summary>
        /// A new report object is built on every call, and nothing is cached. A report type with no
        /// entry in the table makes the dictionary indexer throw KeyNotFoundException
        /// synchronously, before any task exists.
        /// </summary>
        public Task<IDataReport> CreateReport(DataPanelReports reportType, DataFilter filter, Pitch[] pitches, System.Func<Pitch, Player> opponentSelector)
        {
            // Task.FromResult wraps a value that has already been computed, so any exception from
            // the report's constructor reaches the caller directly rather than through the task.
            return Task.FromResult(fakeInstance[reportType](filter, pitches, opponentSelector));
        }

        /// <summary>
        /// Each key maps to a lambda that forwards its three arguments unchanged. Some keys differ
        /// from their class names: Count builds FakePitchCountReport, HittingApproach builds
        /// FakeDesiHittingReporting, and Pitch builds FakeDesiPitchReporting.
        /// </summary>
        private static readonly Dictionary<DataPanelReports, System.Func<DataFilter, Pitch[], System.Func<Pitch, Player>, IDataReport>> fakeInstance = new Dictionary<DataPanelReports, System.Func<DataFilter, Pitch[], System.Func<Pitch, Player>, IDataReport>>
        {
            {DataPanelReports.BallInPlay, (f,p,o) => new FakeBallInPlayReporting(f,p,o)},
            {DataPanelReports.BasicStats, (f,p,o) => new FakeBasicStatsReporting(f,p,o)},
            {DataPanelReports.Baserunning, (f,p,o) => new FakeBaserunningReporting(f,p,o)},
            {DataPanelReports.BuntAttempts, (f,p,o) => new FakeBuntAttemptsReporting(f,p,o)},
            {DataPanelReports.Count, (f,p,o) => new FakePitchCountReport(f,p,o)},
            {DataPanelReports.Fielding, (f,p,o) => new FakeFieldingReporting(f,p,o)},
            {DataPanelReports.HittingApproach, (f,p,o) => new FakeDesiHittingReporting(f,p,o)},
            {DataPanelReports.PickoffAttempt, (f,p,o) => new FakePickoffAttemptReporting(f,p,o)},
            {DataPanelReports.Pitch, (f,p,o) => new FakeDesiPitchReporting(f,p,o)},
            {DataPanelReports.PitchSummary, (f,p,o) => new FakePitchSummaryReporting(f,p,o)},
            {DataPanelReports.PlateAppearance, (f,p,o) => new FakePlateAppearanceReporting(f,p,o)},
            {DataPanelReports.PlateDiscipline, (f,p,o) => new FakePlateDisciplineReporting(f,p,o)},
            {DataPanelReports.Throwing, (f,p,o) => new FakeThrowingReporting(f,p,o)},
        };
    }

}
