using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using static Pelberia.Baseball.UIModel.PitchStats;
using Pelberia.Client;
using Pelberia.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting
{
    /// <summary>
    /// Data report contract.
    /// </summary>
    public abstract class DataReport<TReport, TApiReport> : IDataReport
    {
        /// <summary>
        /// Data filter.
        /// </summary>
        protected readonly DataFilter Filter;
        /// <summary>
        /// DbSynergyClient.
        /// </summary>
        protected readonly ISynergyClient Client;
        /// <summary>
        /// Time zones provider.
        /// </summary>
        protected readonly ITimeZonesProvider TimeZonesProvider;
        /// <summary>
        /// Progress reporter.
        /// </summary>
        protected readonly IProgress<string> ProgressReporter;

        /// <summary>
        /// Creates base report.
        /// </summary>
        /// <param name="filter">Data filter.</param>
        /// <param name="progressReporter">Ptogress reporter.</param>
        /// <param name="client">DbSynergyClient.</param>
        /// <param name="timeZonesProvider">Time zones provider.</param>
        protected DataReport(
            DataFilter filter, 
            IProgress<string> progressReporter, 
            ISynergyClient client,
            ITimeZonesProvider timeZonesProvider)
        {
            // Stores dependencies only; no work or calls happen during construction.
            ProgressReporter = progressReporter;
            Filter = filter;
            Client = client;
            TimeZonesProvider = timeZonesProvider;
        }

        /// <summary>
        /// Get report async.
        /// </summary>
        /// <returns>Report model.</returns>
        public async Task<IReportData> GetReport()
        {
            // The progress reporter is optional; every report call is null-conditional.
            ProgressReporter?.Report(Resources.Core.BusyIndicator.LoadingReportData);

            // Data is fully fetched before the model is built, so FillReportModel always receives
            // the complete list.
            var result = await GetReportData();

            ProgressReporter?.Report(Resources.Core.BusyIndicator.BuildingReportModel);

            var model = FillReportModel(result);
            // TReport must implement IReportData, or this cast throws at runtime.
            return (IReportData)model;
        }
        /// <summary>
        /// Gets data from RDDB.
        /// </summary>
        /// <returns>Data received from RDDB.</returns>
        public abstract Task<List<TApiReport>> GetReportData();
        /// <summary>
        /// Builds models from data.
        /// </summary>
        /// <param name="reports">DB entities.</param>
        public abstract TReport FillReportModel(List<TApiReport> reports);
        /// <summary>
        /// Gets pitch assets.
        /// </summary>
        /// <param name="result">Result.</param>
        /// <param name="column">Column.</param>
        public abstract Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column);

        /// <summary>
        /// Gets percentage == (count / totalCount) * 100.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="totalCount">Total count.</param>
        /// <returns>Percentage.</returns>
        public double PCT(int count, int totalCount)
        {
            // Rounds to a whole number with Math.Round's default midpoint rule, so 1 of 3
            // (33.33...) gives 33.
            return Math.Round(BoxScore.PCT(count, totalCount));
        }
    }
}
