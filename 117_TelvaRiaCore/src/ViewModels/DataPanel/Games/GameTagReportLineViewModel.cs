/*
 * Game-level report row that wraps a TagReport for one game's tag placeholder. It adds a win/loss
 * result string and a competition name taken from the GameTagPlaceholder's game. Shot type and
 * distance statistics, and default stats copied from another game row, are written into the Model.
 * Property-change notifications are then raised so that bound views refresh.
 */
using ReactiveUI;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.DataPanel.Games;

public class GameTagReportLineViewModel : TagReportLineViewModel, IGameReportRow
{
    public GameTagReportLineViewModel(TagReport model, TagPlaceholder expression) : base(model, expression, false)
    {
        // The base constructor has already run with this expression before the check, and any
        // placeholder that is not a game placeholder is rejected below.
        if (expression == null)
        {
            throw new ArgumentNullException(nameof(expression));
        }

        if (expression is GameTagPlaceholder gameTagPlaceholder)
        {
            CompetitionName = gameTagPlaceholder.Competition?.Name;
            ResultString = BuildResultString(model.Team, gameTagPlaceholder);
        }
        else
        {
            throw new NotSupportedException($"Expression type of {expression.GetType().Name} is not supported.");
        }
    }

    public static GameTagReportLineViewModel CreateGameSubLine(IReportRow parentRow, TagReport model,
                                                               TagPlaceholder expression)
    {
        // ParentRow and Children are assigned by the object initializer after the constructor
        // finishes, so a sub-line starts with an empty, mutable child list.
        return new GameTagReportLineViewModel(model, expression)
        {
            ParentRow = parentRow,
            Children = new List<IReportRow>()
        };
    }

    public override string ResultString { get; protected set; }

    public override string CompetitionName { get; protected set; }

    public override ShotTypeStats ShotTypeStats => Model.ShotTypeStats;

    public override ShotDistanceStats ShotDistanceStats => Model.ShotDistanceStats;

    public bool HasDefaultData => Model.HasDefaultData;

    public bool HasShotTypeData => ShotTypeStats != null && ShotDistanceStats != null;

    public void SetShotTypeAndDistanceStats(ShotTypeStats? shotTypeStats, ShotDistanceStats shotDistanceStats)
    {
        // Both override properties read straight from Model, so their change events have to be
        // raised by hand after the write.
        Model.ShotTypeStats = shotTypeStats;
        Model.ShotDistanceStats = shotDistanceStats;
        this.RaisePropertyChanged(nameof(ShotTypeStats));
        this.RaisePropertyChanged(nameof(ShotDistanceStats));
    }

    public void SetDefaultStats(IGameReportRow reportLine)
    {
        // Stats are copied into Model first and InitializeReportValues then rebuilds the displayed
        // values from it; in the reverse order the values would be stale.
        Model.CopyDefaultStats(reportLine.Model);
        InitializeReportValues();
        this.RaisePropertyChanged(nameof(Model));
    }

    // build 'L 66-70' like result strings
    private string BuildResultString(uint selectedTeamIid, GameTagPlaceholder gameTagPlaceholder)
    {
        Game game = gameTagPlaceholder.Game;
        // Scores are shown from the selected team's side. With home 70, away 66 and the away team
        // selected, isWin is false and the result is "L 66-70".
        bool selectedIsHome = game.HomeTeam.Id.Iid == selectedTeamIid;
        bool isWin = selectedIsHome
                         ? game.HomeScore > game.AwayScore
                         : game.HomeScore < game.AwayScore;

        return selectedIsHome
                   ? $"{(isWin ? "W" : "L")} {game.HomeScore}-{game.AwayScore}"
                   : $"{(isWin ? "W" : "L")} {game.AwayScore}-{game.HomeScore}";
    }
}
