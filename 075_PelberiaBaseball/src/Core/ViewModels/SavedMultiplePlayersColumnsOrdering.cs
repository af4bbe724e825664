/*
 * Stores a saved column choice for the multiple-players view, with sort orders by player name and
 * by team name.
 */
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels;

public struct SavedMultiplePlayersColumnsOrdering
{
    public MultiplePlayersColumns MultiplePlayersColumns { get; set; }
    public SortOrder SortOrderByPlayerName { get; set; }
    public SortOrder SortOrderByTeamName { get; set; }
}
