/*
 * Presents a practice session as a selectable row with display texts for teams, players and
 * labels. When GroupId is set, training workouts use only that group's players and labels; other
 * types use the session's own players. Sim games show teams as away at home with a doubleheader
 * tag and list no players, while other types show the home team name extended with the session
 * index. All fixed texts come from localized resources.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public class SelectablePracticeSessionViewModel(
    PracticeSession model,
    bool isSelected = false,
    string? groupId = null
) : SelectableModel<PracticeSession>(model, isSelected)
{
    /// <summary>
    /// Placeholder shown for sim games and for sessions with no players.
    /// </summary>
    private const string EmDash = "—";

    public string? GroupId { get; } = groupId;

    public string Teams => GetAbbrSessionName();

    public string PlayerSummary => GetPlayerSummary();

    public IEnumerable<string> Players => GetPlayers();

    public IEnumerable<string> Labels
    {
        get
        {
            // Labels exist only for training workouts; they are returned sorted by name.
            if (Model.PracticeType != PracticeSessionType.TrainingWorkout)
            {
                return [];
            }

            var ret = Model
                .GetTrainingWorkoutLabels(GroupId)
                .Select(l => l.Name)
                .OrderBy(l => l);

            return ret;
        }
    }

    /// <summary>
    /// The group index is zero-based and shown one-based, e.g. index 0 reads as Group 1.
    /// </summary>
    public string GetGroupName(PracticeSessionGroup group) =>
        $"{group.Session.GetFullName(Resources.Core.Master.DH1, Resources.Core.Master.DH2)} " +
        $"| {Resources.Core.Master.Group} {group.Index + 1}";

    public string GetFullSessionName()
    {
        // A session type outside the four handled ones throws NotSupportedException.
        var practiceTypeString = Model.PracticeType switch
        {
            PracticeSessionType.BattingPractice => Resources.Core.Master.BattingPractice,
            PracticeSessionType.Bullpen => Resources.Core.Master.Bullpen,
            PracticeSessionType.SimGame => Resources.Core.Master.SimGame,
            PracticeSessionType.TrainingWorkout => Resources.Core.Master.TrainingWorkout,
            _ => throw new NotSupportedException()
        };

        var name = Model.GetSessionName(
            Resources.Core.Master.DH1,
            Resources.Core.Master.DH2
        );

        // The date uses the short date format of the current culture.
        return $"{Model.Date:d} | {name} | {practiceTypeString}";
    }

    private string GetAbbrSessionName()
    {
        if (Model.PracticeType != PracticeSessionType.SimGame)
        {
            // Every type except sim games is named after the home team, extended with the session
            // index.
            return Model.HomeTeam.ExtendNameWithIndexIfNotZero(Model.Index);
        }

        if (Model.DoubleHeader == DoubleHeader.None)
        {
            return $"{Model.AwayTeam} @ {Model.HomeTeam}";
        }

        // Any doubleheader value other than Game1 is labelled as the second game.
        var dh = Model.DoubleHeader == DoubleHeader.Game1
            ? Resources.Core.Master.DH1
            : Resources.Core.Master.DH2;

        return $"{Model.AwayTeam} @ {Model.HomeTeam} / {dh}";
    }

    private string GetPlayerSummary()
    {
        if (Model.PracticeType == PracticeSessionType.SimGame)
        {
            return EmDash;
        }

        var players = Model.PracticeType == PracticeSessionType.TrainingWorkout
            ? Model.GetTrainingWorkoutPlayers(GroupId).ToArray()
            : Model.Players.ToArray();

        // Zero players gives the dash, one gives that player's full name, and three gives the
        // PlayersCount text formatted with 3.
        var ret = players.Length switch
        {
            0 => EmDash,
            1 => players[0].FullName,
            _ => string.Format(Resources.Core.Master.PlayersCount, players.Length)
        };

        return ret;
    }

    private IEnumerable<string> GetPlayers()
    {
        if (Model.PracticeType == PracticeSessionType.SimGame)
        {
            return [];
        }

        // Names are produced lazily from the chosen player source each time Players is read.
        var players = Model.PracticeType == PracticeSessionType.TrainingWorkout
            ? Model.GetTrainingWorkoutPlayers(GroupId)
            : Model.Players;

        return players.Select(p => p.FullName);
    }
}
