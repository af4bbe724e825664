/*
 * Practice-session variant of the multi-entity view model: it fixes the filter mode to
 * MultiPractice, defaults to the service data source, and sends event and game loading to the data
 * provider's PracticeSessions. The protected overrides are the hooks the base class calls for
 * fetching. Each returns the provider's task directly, so awaiting, errors and cancellation all
 * surface in the caller. Raw at-bat events are wrapped as MultiPracticeAtBatEventEx before use.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame
{
    public class MultiPracticeViewModel : MultiEntityViewModel, IMultiPracticeViewModel
    {
        /// <summary>
        /// Holds MultiPractice only, the same value DataFilterMode returns.
        /// </summary>
        protected override DataFilterMode[] SupportedReportTypes { get; } = [DataFilterMode.MultiPractice];

        /// <summary>
        /// Forwards every dependency to the base constructor; menuState goes after chartSettings
        /// there, not in the position it has here.
        /// </summary>
        public MultiPracticeViewModel(
            IDataService dataProvider,
            IMultiPracticeDataFilterStateProvider dataFilterState,
            INavigationStateProvider navigationState,
            IMultiPracticeStateProvider chartState,
            IMainMenuStateProvider menuState,
            IZoneSprayChartNamingService namingService,
            IChartsSettingsService chartSettings,
            ISavedReportStateProvider savedReportsState,
            INotificationService notification,
            IDbConstantsService dbConstantsService,
            Baseball.App.IApplicationStateProvider appState,
            IConfigurationProvider configurationProvider,
            IScoutingContextBuilder scoutingContextBuilder
            ) : base(dataProvider, dataFilterState, navigationState, chartState, namingService, chartSettings, menuState, savedReportsState, notification, dbConstantsService, appState, configurationProvider, scoutingContextBuilder)
        {
        }

        public override DataFilterMode DataFilterMode => DataFilterMode.MultiPractice;

        public override DataSourceType DefaultDataSource => DataSourceType.Service;

        /// <summary>
        /// Filters, progress reporter and cancellation token pass through unchanged, and the result
        /// maps each filter to the games it selects.
        /// </summary>
        protected override Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiEntityEvents(DataFilter[] filters, IProgress<string>? progressReporter = null, CancellationToken cancellation = default)
        {
            return _dataProvider.PracticeSessions.GetMultiSessionEvents(filters, progressReporter, cancellation);
        }

        protected override Task<IEnumerable<IMultiGameGame>> GetMultiEntityGames(string[] gameOrSessionIds, CancellationToken cancellation = default)
        {
            return _dataProvider.PracticeSessions.GetMultiSessionGames(gameOrSessionIds, cancellation);
        }

        /// <summary>
        /// Select is lazy, so Create runs for each event only when the result is enumerated, and
        /// runs again on every re-enumeration.
        /// </summary>
        protected override IEnumerable<IAtBatEventEx> CreateAtBatEvents(IEnumerable<IMultiGameAtBatEvent> events)
        {
            return events.Select(MultiPracticeAtBatEventEx.Create);
        }
    }
}
