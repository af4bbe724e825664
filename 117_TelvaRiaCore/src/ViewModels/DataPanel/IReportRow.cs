/*
 * Defines one row of the tagging report grid. It carries identifiers for the player, lineup, game
 * and plays, plus flags for expansion, visibility, partial and loading state. It also holds an
 * IReportRowOrder with per-column ordering numbers and one ReportValue per statistic. The
 * processing members link rows into a tree through ParentRow, Children and ImmediateChildren and
 * expose navigation support flags. PopulateWith, UpdateParentRow and
 * ClearParentRowAndSetLeaderboardSupport are the calls that alter a row's content or its links.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.DataPanel;

public interface IReportRow : INotifyPropertyChanged
{
    #region Data
    bool IsSubLine { get; }
    PossessionReportId ReportId { get; }
    string Player { get; }
    bool IsPlayerExpanded { get; set; }
    bool IsPlayTypeExpanded { get; set; }
    bool IsVisible { get; set; }
    bool IsPartial { get; set; }
    bool IsCompareItem { get; }
    bool IsLoading { get; set; }
    IReportRowOrder Order { get; }
    int PlayTypeLevel { get; }
    int PlayerLevel { get; }
    /// <summary>
    /// This flag is nullable, so it has three states: true, false, or null when it has not been
    /// set.
    /// </summary>
    bool? HasPlayTypeChildren { get; set; }
    bool HasMultiplePlayTypes { get; }
    bool HasMultiplePlayers { get; }

    uint PlayerId { get; }
    string LineupId { get; }
    int GameId { get; }
    int[] Plays { get; }

    TagReport Model { get; }

    ReportValue Possessions { get; }
    ReportValue PossessionsPercentage { get; set; }
    ReportValue PointsMade { get; }
    ReportValue Ppp { get; }
    ReportValue Turnover { get; }
    ReportValue TurnoverPercentage { get; }
    ReportValue ShotAttempt { get; }
    ReportValue ShotMade { get; }
    ReportValue ShotMiss { get; }
    ReportValue FieldGoalPercentage { get; }
    ReportValue AdjustedFieldGoalPercentage { get; }
    ReportValue Shot2Attempt { get; }
    ReportValue Shot2Made { get; }
    ReportValue Shot2Miss { get; }
    ReportValue Shot2Percentage { get; }
    ReportValue Shot3Attempt { get; }
    ReportValue Shot3Made { get; }
    ReportValue Shot3Miss { get; }
    ReportValue Shot3Percentage { get; }
    ReportValue FtAttempt { get; }
    ReportValue FtMade { get; }
    ReportValue FtMiss { get; }
    ReportValue FtPercentage { get; }
    ReportValue Assist { get; }
    ReportValue AssistToTurnovers { get; }
    ReportValue Steal { get; }
    ReportValue Stolen { get; }
    ReportValue StealPercentage { get; }
    ReportValue Block { get; }
    ReportValue Blocked { get; }
    ReportValue BlockPercentage { get; }
    ReportValue DefReb { get; }
    ReportValue OffReb { get; }
    ReportValue TotReb { get; }
    ReportValue Foul { get; }
    ReportValue ShootingFoulPercentage { get; }
    ReportValue ScorePercentage { get; }
    ReportValue PlusOne { get; }
    ReportValue PlusOnePercentage { get; }

    TagPlaceholder Expression { get; }
    #endregion

    #region Processing
    /// <summary>
    /// ParentRow is get-only here, so through this interface it changes only through
    /// UpdateParentRow or ClearParentRowAndSetLeaderboardSupport.
    /// </summary>
    IReportRow ParentRow { get; }
    IEnumerable<IReportRow> Children { get; set; }
    /// <summary>
    /// Children and ImmediateChildren are separate settable properties, so a caller that assigns
    /// one decides for itself whether to assign the other.
    /// </summary>
    IReadOnlyCollection<IReportRow> ImmediateChildren { get; set; }
    bool SupportsLeaderboardsNavigation { get; }
    bool SupportsVideoNavigation { get; }

    /// <summary>
    /// This takes a raw play-type array instead of a row, so Plays can be tested against any array
    /// without building a second row.
    /// </summary>
    bool PlayTypeEquals(int[] otherPlays);
    bool HasAllPlayersAndAllPlayTypesExpanded();
    void PopulateWith(IReportRow rootRow);
    void UpdateParentRow(IReportRow parentRow);
    /// <summary>
    /// SupportsLeaderboardsNavigation is get-only here, so this method is the interface's only way
    /// to change it, and it does so in the same call that clears the parent.
    /// </summary>
    void ClearParentRowAndSetLeaderboardSupport(bool supportsLeaderboardsNavigation);
    #endregion
}
