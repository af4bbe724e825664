/*
 * Fetches the video assets behind a clicked report cell. It builds a report of the requested type
 * from the filter through a shared report factory, then asks that report for the assets of the
 * clicked row and column. It logs the click with team, player and report details. The constructor
 * also keeps the inherited CurrentUser in step with every login that the application state
 * provider emits.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.DataProvider;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Client;
using Pelberia.Common;
using static Pelberia.Common.Extensions;
using Pelberia.Infrastructure.Logger;
using LanvaLix.Sport;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Data.Service
{
	public sealed class SynergyAssetsDataService : AssetsDataServiceBase, IAssetsDataService
	{
		/// <summary>
		/// Built once in the constructor from the client, time zones, configuration and app state,
		/// then reused by every GetPitchAssets call.
		/// </summary>
		private readonly DataReportFactory _reportFactory;

		public SynergyAssetsDataService(
			Pelberia.Baseball.Data.Provider.IBaseballDataProvider dataProvider,
			ISynergyClient client,
			Pelberia.Baseball.Core.Services.IConfigurationProvider configurationProvider,
			IApplicationStateProvider appStateProvider,
			ITimeZonesProvider timeZonesProvider)
			:base(dataProvider)
		{
			ArgumentNullException.ThrowIfNull(dataProvider);
			ArgumentNullException.ThrowIfNull(client);
			ArgumentNullException.ThrowIfNull(configurationProvider);
			ArgumentNullException.ThrowIfNull(appStateProvider);
			ArgumentNullException.ThrowIfNull(timeZonesProvider);

			_reportFactory = new DataReportFactory(client, timeZonesProvider, configurationProvider, appStateProvider);
			// Each value LoggedIn emits replaces CurrentUser, so it always holds the most recent
			// login.
			appStateProvider.LoggedIn.Subscribe(user => CurrentUser = user);
		}

		public async Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, DataPanelReports reportType, object result, object column)
		{
			// No third argument is given to the factory; only the report type and filter shape the
			// report.
			var report = await _reportFactory.CreateReport(reportType, filter, null);

			var data = await report.GetPitchAssets(result, column);

			// The log is written only after the assets arrive, so a failing fetch throws before
			// anything is logged. A null filter or MainPlayerFilter short-circuits the whole chain
			// and logs null ids instead of throwing.
			this.LogInformation(LogAreaBaseballClient.Reports, "User clicked on the cell in Report: TeamId: {@teamId}, PlayerId: {@playerId}, Report: {@Report}, User clicked on the row: {@row}, on the column: {@column}", filter?.MainPlayerFilter?.TeamId.Id, filter?.MainPlayerFilter?.PlayerId.Id, reportType.GetReportName(), result?.ToString(), column);

			return data;
		}
	}
}
