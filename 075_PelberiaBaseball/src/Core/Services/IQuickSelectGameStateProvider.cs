/*
 * State messages for a game's quick-select panel. They cover expansion, filter type, and the
 * selected team, player, inning and at-bat. Some messages pair the entity with extra context, such
 * as a tab flag or a filter type.
 */
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public interface IQuickSelectGameStateProvider
{
	IStateMessage<bool> IsExpanded { get; }
	IStateMessage<QuickSelectFilterType> FilterType { get; }
	IStateMessage<GameTeam> SelectedTeam { get; }
	IStateMessage<GameTeam, bool> TabChanged { get; }
	IStateMessage<GamePlayer, QuickSelectFilterType> SelectedPlayer { get; }
	IStateMessage<GamePlayer> DeselectedPlayer { get; }
	IStateMessage<AtBat> SelectedPlayerAtBat { get; }
	/// <summary>
	/// Combines player, at-bat and filter type in one message, whereas SelectedPlayerAtBat carries
	/// only the at-bat.
	/// </summary>
	IStateMessage<GamePlayer, AtBat, QuickSelectFilterType> SelectedPlayerAtBatFilterType { get; }
	IStateMessage<Inning> SelectedInning { get; }
	IStateMessage<AtBat> SelectedInningAtBat { get; }
}
