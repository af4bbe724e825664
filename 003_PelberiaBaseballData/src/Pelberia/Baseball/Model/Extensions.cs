using System;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Model
{
    /// <summary>
    /// Extension methods for specific data requirements.
    /// </summary>
    public static partial class Extensions
	{
        /// <summary>
        /// Converts to baseball.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static DataSourceType ToBaseball(this LanvaLix.Source type)
        {
            // A plain numeric cast: it depends on both enums sharing the same underlying values,
            // and an unmatched value passes through unchecked.
            return (DataSourceType)(int)type;
        }

		/// <summary>
		/// Convert <see cref="Synergy.Baseball.Model.DataSourceType"/> to <see cref="LanvaLix.Source"/>.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public static LanvaLix.Source ToSynergyClient(this DataSourceType type)
		{
			// Only the sources the Source enum knows are mapped; every other kind throws rather than
			// guessing.
			switch (type)
			{
				case DataSourceType.Bullpen:
					return LanvaLix.Source.Bullpen;
				case DataSourceType.Toolkit:
					return LanvaLix.Source.Toolkit;
				case DataSourceType.VChat:
				// Gapstat has no counterpart of its own and is sent as VChat, so the mapping
				// cannot be reversed for it.
				case DataSourceType.Gapstat:
					return LanvaLix.Source.VChat;
				case DataSourceType.MyTeam:
					return LanvaLix.Source.MyTeam;
				// Game data: the web players provider takes game reports only from the Baseball
				// source. Server is the multi-game charts' default source, Schedule the game chooser's.
				case DataSourceType.Pelberia:
				case DataSourceType.PelberiaCopied:
				case DataSourceType.Team:
				case DataSourceType.TeamWithCopied:
				case DataSourceType.Games:
				case DataSourceType.MultiGame:
				case DataSourceType.Server:
				case DataSourceType.Schedule:
					return LanvaLix.Source.Baseball;
				// Practice and local data: practice-only reports are taken only from the Local
				// source. Service is the multi-practice charts' default source.
				// Shared data, which the multi-game and multi-practice filters offer to users with
				// shared access, is read as Local: the only source the practice-only reports take.
				case DataSourceType.Practice:
				case DataSourceType.Shared:
				case DataSourceType.Service:
				case DataSourceType.Local:
				case DataSourceType.Localdb:
				case DataSourceType.Offline:
					return LanvaLix.Source.Local;
				default:
					throw new Pelberia.NotSupportedException<DataSourceType>(type);
			}
		}

		/// <summary>
		/// Convert <see cref="Synergy.Baseball.Model.DataFilters.PlayerFilterType"/> to <see cref="Synergy.Api.Commands.Baseball.SuggestPlayerType"/>.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public static Pelberia.Api.Commands.Baseball.SuggestPlayerType ToSynergyClient(this Pelberia.Baseball.Model.DataFilters.PlayerFilterType type)
		{
			switch (type)
			{
				case Baseball.Model.DataFilters.PlayerFilterType.Batter:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.Hitter;
				case Baseball.Model.DataFilters.PlayerFilterType.Pitcher:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.Pitcher;
				case Baseball.Model.DataFilters.PlayerFilterType.Catcher:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.Catcher;
				case Baseball.Model.DataFilters.PlayerFilterType.Fielder:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.Fielder;
				case Baseball.Model.DataFilters.PlayerFilterType.Baserunner:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.BaseRunner;
				// Unmapped filter kinds become Unknown instead of throwing, unlike the data-source
				// conversions in this class.
				default:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.None;
			}
		}

        /// <summary>
        /// Converts to synergyclientconsolidated.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static LanvaLix.Baseball.Consolidated.Source.Datasource ToSynergyClientConsolidated(this DataSourceType value)
        {
            switch (value)
            {
                // The game chooser's sources (Schedule, Teams), the multi-game charts' Server and the data panel's MultiGame read the games' own logged events.
                case DataSourceType.Schedule:
                case DataSourceType.Teams:
                case DataSourceType.Pelberia:
                case DataSourceType.Server:
                case DataSourceType.MultiGame:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Pelberia;
                case DataSourceType.MLB:
                case DataSourceType.Mlb:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Mlbam;
                case DataSourceType.TrackMan:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Trackman;
                case DataSourceType.HawkEye:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.HawkEye;
                case DataSourceType.Chart643:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Charts643;
                case DataSourceType.PelberiaPitchCharts:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.PelberiaPitchCharts;
                case DataSourceType.PelberiaPitchChartsHome:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.PelberiaPitchChartsHome;
                case DataSourceType.PelberiaPitchChartsAway:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.PelberiaPitchChartsAway;
                case DataSourceType.Consolidated:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Master;
                // The multi-practice charts' Service reads the practice sessions' logged events.
                case DataSourceType.Service:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.PracticeEvent;

                default:
                    throw new NotSupportedException<DataSourceType>(value);
            }
        }

        /// <summary>
        /// To the data contract datasource.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static LanvaLix.Baseball.Consolidated.Source.Datasource ToDataContractDatasource(this DataSourceType value)
            => value.ToSynergyClientConsolidated();
    }
}
