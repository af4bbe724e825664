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
			// Only the sources the Source enum knows are mapped; every other kind throws rather
			// than guessing.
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
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.NameBatter;
				case Baseball.Model.DataFilters.PlayerFilterType.Pitcher:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.NamePitcher;
				case Baseball.Model.DataFilters.PlayerFilterType.Catcher:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.NameCatcher;
				case Baseball.Model.DataFilters.PlayerFilterType.FieldingPlayer:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.NameFielder;
				case Baseball.Model.DataFilters.PlayerFilterType.BasestealingPlayer:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.NameBasestealer;
				// Unmapped filter kinds become Unknown instead of throwing, unlike the data-source
				// conversions in this class.
				default:
					return Pelberia.Api.Commands.Baseball.SuggestPlayerType.Unknown;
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
                case DataSourceType.Bullpen:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Bullpen;
                case DataSourceType.Toolkit:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Toolkit;
                case DataSourceType.VChat:
                // Gapstat is folded into VChat here too, matching ToSynergyClient.
                case DataSourceType.Gapstat:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.VChat;
                case DataSourceType.PitchTrax:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Pitchtrax;
                case DataSourceType.Consolidated:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Consolidated;
                case DataSourceType.VideoTagger:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.VideoTagger;
                case DataSourceType.Easms:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.VOA;
                case DataSourceType.MLB:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.MLB;
                case DataSourceType.Touchmarker:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Touchmarker;
                case DataSourceType.TrackMan:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.TrackMan;
                case DataSourceType.ABS:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Abs;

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
        {
            // Same as ToSynergyClientConsolidated except Gapstat is not mapped and throws here.
            switch (value)
            {
                case DataSourceType.Bullpen:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Bullpen;
                case DataSourceType.Toolkit:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Toolkit;
                case DataSourceType.VChat:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.VChat;
                case DataSourceType.PitchTrax:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Pitchtrax;
                case DataSourceType.Consolidated:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Consolidated;
                case DataSourceType.VideoTagger:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.VideoTagger;
                case DataSourceType.Easms:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.VOA;
                case DataSourceType.MLB:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.MLB;
                case DataSourceType.Touchmarker:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Touchmarker;
                case DataSourceType.TrackMan:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.TrackMan;
                case DataSourceType.ABS:
                    return LanvaLix.Baseball.Consolidated.Source.Datasource.Abs;
                default:
                    throw new NotSupportedException<DataSourceType>(value);
            }
        }
    }
}
