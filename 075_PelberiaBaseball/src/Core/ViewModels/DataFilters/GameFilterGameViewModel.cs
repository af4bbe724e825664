/*
 * Wraps one selectable multi-game game for a filter list and keeps IsSelected in step with the
 * underlying selectable model. It also derives win, loss and home/away flags from the player's
 * team in that game. The team is found by matching the game's season id against the supplied
 * player seasons.
 */
using ReactiveUI;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using System.Reactive;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public class GameFilterGameViewModel : SelectableViewModel
{
    private readonly PlayerSeasonId[] _playerSeasons;

    public bool? IsWin
    {
        get
        {
            // Only games and session-type practice sessions have a meaningful result; any other
            // type yields null rather than false.
            if (Model.AggregateRootType == AggregateRootType.Game || Model.IsPracticeSessionOfType(PracticeSessionType.Session))
            {
                return IsTeamWins(Model, GetPlayerTeamByGame(Model));
            }

            return null;
        }
    }

    public bool IsLoss
    {
        get
        {
            // Unlike IsWin, this is false rather than null for types without a result.
            return (Model.AggregateRootType == AggregateRootType.Game || Model.IsPracticeSessionOfType(PracticeSessionType.Session)) && !IsTeamWins(Model, GetPlayerTeamByGame(Model));
        }
    }

    internal bool IsHomeTeam => PlayersTeam == Model.HomeTeam.Team.Id;

    internal bool IsAwayTeam => PlayersTeam == Model.AwayTeam?.Team?.Id;

    public IMultiGameGame Model => SelectableModel.Model;

    private EntityId? PlayersTeam => GetPlayerTeamByGame(Model);

    internal ISelectableModel<IMultiGameGame> SelectableModel { get; }

    internal GameFilterGameViewModel(ISelectableModel<IMultiGameGame> selectableModel, PlayerSeasonId[] playerSeasons)
    {
        SelectableModel = selectableModel;

        IsSelected = selectableModel.IsSelected;
        _playerSeasons = playerSeasons;

        // Changes on the model side are pushed into this view model.
        selectableModel.Subscribe(isSelected =>
        {
            this.RaisePropertyChanged(nameof(IsSelected));
            IsSelected = isSelected;
        })
        .DisposeWith(this);

        // Changes on the view side are written back to the model, so selection flows both ways.
        this.WhenAnyValue(vm => vm.IsSelected)
            .Subscribe(v => SelectableModel.IsSelected = v)
            .DisposeWith(this);
    }

    private static bool IsTeamWins(IMultiGameGame model, EntityId? team)
    {
        // A null team never equals the home id, so it is scored as the away side. A tie, such as
        // 3-3, returns false, which makes IsLoss true.
        if (team == model.HomeTeam.Team.Id)
        {
            return model.Score.Home > model.Score.Away;
        }

        return model.Score.Home < model.Score.Away;
    }

    private EntityId? GetPlayerTeamByGame(IReadOnlyGame game)
    {
        // If several seasons match, the first one wins; if none match, the result is null.
        return _playerSeasons.FirstOrDefault(s => s.Season == game.Season.Id)?.Team;
    }
}
