using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting
{
    /// <summary>
    /// Fake data report.
    /// </summary>
    public abstract class FakeDataReport<TReport> : IDataReport
    {
        /// <summary>
        /// Data filter.
        /// </summary>
        protected readonly DataFilter Filter;
        /// <summary>
        /// Pitches.
        /// </summary>
        protected Pitch[] Pitches;
        /// <summary>
        /// Opponent player.
        /// </summary>
        protected Func<Pitch, Player> OpponentSelector;

        /// <summary>
        /// Creates fake data report.
        /// </summary>
        /// <param name="filter">Data filter.</param>
        /// <param name="pitches">Pitches.</param>
        /// <param name="opponentSelector">Opponent selector.</param>
        protected FakeDataReport(
            DataFilter filter,
            Pitch[] pitches, 
            Func<Pitch, Player> opponentSelector)
        {
            // Holds the inputs only; building happens when a report is requested.
            Filter = filter;
            Pitches = pitches;
            OpponentSelector = opponentSelector;
        }

        /// <summary>
        /// Gets report fake data <see cref="GetReportFakeData"/>.
        /// </summary>
        /// <returns>Report data.</returns>
        public TReport BuildReport()
        {
            return GetReportFakeData();
        }

        /// <summary>
        /// Builds fake report.
        /// </summary>
        public IReportData BuildFakeReport()
        {
            // Returns null when TReport does not implement IReportData.
            return BuildReport() as IReportData;
        }

        /// <summary>
        /// Process pitches emulating service command.
        /// </summary>
        public async Task<IReportData> GetReport()
        {
            // Builds synchronously and wraps the result in a completed task to fit the async
            // contract.
            return await Task.FromResult(GetReportFakeData() as IReportData);
        }

        /// <summary>
        /// Assets.
        /// </summary>
        /// <param name="result">Result.</param>
        /// <param name="column">Column.</param>
        /// <returns>Assets.</returns>
        public async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            // A zero delay keeps the async signature; this report always returns no assets.
            await Task.Delay(TimeSpan.FromSeconds(0));
            return Enumerable.Empty<VideoAsset>();
        }

        /// <summary>
        /// Gets fake report data.
        /// </summary>
        /// <returns>Returns request.</returns>
        public abstract TReport GetReportFakeData();
    }
}
