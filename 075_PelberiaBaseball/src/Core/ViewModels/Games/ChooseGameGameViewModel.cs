/*
 * Wraps one game as a selectable row in a game chooser, seen from the side of a given first team.
 * It exposes the date, phases and labels, the opponent, and a result string with the first team's
 * score first. The win/loss flag in that result can be left out for ties and for client-side games
 * that are not actively logging.
 */
using JetBrains.Annotations;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class ChooseGameGameViewModel : SelectableViewModel<Game>
{
    private readonly DataSourceType _dataSourceType;
    private readonly ILocalizationService _localizationService;
    private readonly Team _firstTeam;

    internal ChooseGameGameViewModel(
        DataSourceType dataSourceType,
        ILocalizationService localizationService,
        Team firstTeam,
        Game game)
    {
        CommonContract.RequiresArgumentNotNull(localizationService != null, nameof(localizationService));
        CommonContract.RequiresArgumentNotNull(firstTeam != null, nameof(firstTeam));
        CommonContract.RequiresArgumentNotNull(game != null, nameof(game));

        _dataSourceType = dataSourceType;
        _localizationService = localizationService;
        _firstTeam = firstTeam;

        Model = game;
    }

    [UsedImplicitly]
    public string Date
    {
        get
        {
            return _localizationService.GetCustomShortDate(Model.Date);
        }
    }

    [UsedImplicitly]
    public DoubleHeader DoubleHeader
    {
        get
        {
            return Model.DoubleHeader;
        }
    }

    [UsedImplicitly]
    public LoggingPhase LogPhase
    {
        get
        {
            return Model.LogPhase;
        }
    }

    [UsedImplicitly]
    public OpsPhase OpsPhase
    {
        get
        {
            return Model.OpsPhase;
        }
    }

    [UsedImplicitly]
    public Team? Opponent
    {
        get
        {
            // Matches by team Id: if the first team is home the away team is returned, if it is
            // away the home team is returned, and if it is neither the result is null.
            if (Model.HomeTeam.Team.Id == _firstTeam.Id)
            {
                return Model.AwayTeam.Team;
            }
            return Model.AwayTeam.Team.Id == _firstTeam.Id ? Model.HomeTeam.Team : null;
        }
    }

    [UsedImplicitly]
    public bool IsFirstTeamAway
    {
        get
        {
            // Uses Team equality, not the Id comparison used by Opponent.
            return Equals(_firstTeam, Model.AwayTeam.Team);
        }
    }

    [UsedImplicitly]
    public string Result
    {
        get
        {
            // Scores are ordered first team first. Example: home 5, away 3 with the first team at
            // home gives FormatGameResult(5, 3, true). Any game where the first team is not home
            // is formatted as if it were away.
            return Equals(_firstTeam, Model.HomeTeam.Team)
                ? _localizationService.FormatGameResult(Model.Score.Home, Model.Score.Away, IsFirstTeamVictory(Model.Score.Home, Model.Score.Away))
                : _localizationService.FormatGameResult(Model.Score.Away, Model.Score.Home, IsFirstTeamVictory(Model.Score.Away, Model.Score.Home));
        }
    }

    [UsedImplicitly]
    public string[] Labels
    {
        get
        {
            return GetLabels();
        }
    }

    private string[] GetLabels()
    {
        // Builds a new array of label names on every read.
        return Model.Labels.Select(l => l.Name).ToArray();
    }

    private bool? IsFirstTeamVictory(int firstTeamScore, int secondTeamScore)
    {
        // A tie, e.g. 4-4, gives null. Client-sourced games whose log status is not Active also
        // give null, so no win or loss is claimed for them.
        if (firstTeamScore == secondTeamScore || (_dataSourceType == DataSourceType.Client && Model.LogStatus != GameLogStatus.Active))
        {
            return null;
        }

        return firstTeamScore > secondTeamScore;
    }
}
