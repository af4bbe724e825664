/*
 * Stands in as a report grid row when a tag expression has no data. Every statistic is a zero
 * ReportValue, the model comes from ModelBuilder.GetEmptyTagReport(), and the row presents itself
 * as visible, top-level, non-partial and childless. The settable IReportRow members ignore
 * assignments, so grid code that toggles expansion, visibility or loading leaves the row
 * unchanged. The three members that restructure the row tree throw NotSupportedException.
 * ReportsCollectionViewHelper's filtering predicate keeps rows of this type whatever the
 * minimum-possessions threshold.
 */
using ReactiveUI;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Data;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.DataPanel.Games;

public class EmptyReportLineViewModel : ReactiveObject, IReportRow
{
    /// <summary>
    /// The only state supplied by the caller. Expression returns it and its setter discards
    /// assignments, so the row stays tied to the placeholder it was built with.
    /// </summary>
    private readonly TagPlaceholder _expression;

    public EmptyReportLineViewModel(TagPlaceholder expression)
    {
        _expression = expression;

        Model = ModelBuilder.GetEmptyTagReport();

        // DisplayNumber 1 gives the row a fixed value for sorting on Order paths such as
        // "Order.DisplayNumber" built by ReportsCollectionViewHelper.
        Order = new ReportRowOrder {DisplayNumber = 1};
        // Each statistic gets its own GetEmptyValue call, so every column holds a zero-valued
        // ReportValue rather than null.
        Possessions = GetEmptyValue();
        PossessionsPercentage = GetEmptyValue();
        PointsMade = GetEmptyValue();
        Ppp = GetEmptyValue();
        Turnover = GetEmptyValue();
        TurnoverPercentage = GetEmptyValue();
        ShotAttempt = GetEmptyValue();
        ShotMade = GetEmptyValue();
        ShotMiss = GetEmptyValue();
        FieldGoalPercentage = GetEmptyValue();
        AdjustedFieldGoalPercentage = GetEmptyValue();
        Shot2Attempt = GetEmptyValue();
        Shot2Made = GetEmptyValue();
        Shot2Miss = GetEmptyValue();
        Shot2Percentage = GetEmptyValue();
        Shot3Attempt = GetEmptyValue();
        Shot3Made = GetEmptyValue();
        Shot3Miss = GetEmptyValue();
        Shot3Percentage = GetEmptyValue();
        FtAttempt = GetEmptyValue();
        FtMade = GetEmptyValue();
        FtMiss = GetEmptyValue();
        FtPercentage = GetEmptyValue();
        Assist = GetEmptyValue();
        AssistToTurnovers = GetEmptyValue();
        Steal = GetEmptyValue();
        Stolen = GetEmptyValue();
        StealPercentage = GetEmptyValue();
        Block = GetEmptyValue();
        Blocked = GetEmptyValue();
        BlockPercentage = GetEmptyValue();
        DefReb = GetEmptyValue();
        OffReb = GetEmptyValue();
        TotReb = GetEmptyValue();
        Foul = GetEmptyValue();
        ShootingFoulPercentage = GetEmptyValue();
        ScorePercentage = GetEmptyValue();
        PlusOne = GetEmptyValue();
        PlusOnePercentage = GetEmptyValue();
    }

    public TagReport Model { get; }

    public bool IsSubLine => false;

    public ReportValue Possessions { get; }

    /// <summary>
    /// Unlike the other statistics this one has a public setter, so a caller can replace the zero
    /// value after construction.
    /// </summary>
    public ReportValue PossessionsPercentage { get; set; }

    public ReportValue PointsMade { get; }

    public ReportValue Ppp { get; }

    public ReportValue Turnover { get; }

    public ReportValue TurnoverPercentage { get; }

    public ReportValue ShotAttempt { get; }

    public ReportValue ShotMade { get; }

    public ReportValue ShotMiss { get; }

    public ReportValue FieldGoalPercentage { get; }

    public ReportValue AdjustedFieldGoalPercentage { get; }

    public ReportValue Shot2Attempt { get; }

    public ReportValue Shot2Made { get; }

    public ReportValue Shot2Miss { get; }

    public ReportValue Shot2Percentage { get; }

    public ReportValue Shot3Attempt { get; }

    public ReportValue Shot3Made { get; }

    public ReportValue Shot3Miss { get; }

    public ReportValue Shot3Percentage { get; }

    public ReportValue FtAttempt { get; }

    public ReportValue FtMade { get; }

    public ReportValue FtMiss { get; }

    public ReportValue FtPercentage { get; }

    public ReportValue Assist { get; }

    public ReportValue AssistToTurnovers { get; }

    public ReportValue Steal { get; }

    public ReportValue Stolen { get; }

    public ReportValue StealPercentage { get; }

    public ReportValue Block { get; }

    public ReportValue Blocked { get; }

    public ReportValue BlockPercentage { get; }

    public ReportValue DefReb { get; }

    public ReportValue OffReb { get; }

    public ReportValue TotReb { get; }

    public ReportValue Foul { get; }

    public ReportValue ShootingFoulPercentage { get; }

    public ReportValue ScorePercentage { get; }

    public ReportValue PlusOne { get; }

    public ReportValue PlusOnePercentage { get; }

    public TagPlaceholder Expression
    {
        get => _expression;
        set { }
    }

    /// <summary>
    /// Fixed at true with a no-op setter, so this property cannot hide the row.
    /// </summary>
    public bool IsVisible
    {
        get => true;
        set { }
    }

    public bool IsPartial
    {
        get => false;
        set { }
    }

    public bool IsCompareItem => false;

    public bool IsLoading
    {
        get => false;
        set { }
    }

    public IReportRowOrder Order { get; }

    public PossessionReportId ReportId => null;

    public int PlayTypeLevel => 0;

    public int PlayerLevel => 0;

    public uint PlayerId => 0;

    public string LineupId => null;

    public int GameId => 0;

    /// <summary>
    /// Because the plays array is empty, RowUtils.GetPlayChildren finds no -1 slot and returns no
    /// play-type children for this row.
    /// </summary>
    public int[] Plays => Array.Empty<int>();

    public IEnumerable<IReportRow> Children
    {
        get => Enumerable.Empty<IReportRow>();
        set { }
    }

    /// <summary>
    /// Children yields an empty sequence, but ImmediateChildren returns null, so readers of
    /// ImmediateChildren must handle null for this row.
    /// </summary>
    public IReadOnlyCollection<IReportRow> ImmediateChildren
    {
        get => null;
        set { }
    }

    public string Player => null;

    public bool HasMultiplePlayers
    {
        get => false;
        set { }
    }

    public bool IsPlayerExpanded
    {
        get => false;
        set { }
    }

    public bool IsPlayTypeExpanded
    {
        get => false;
        set { }
    }

    public bool? HasPlayTypeChildren
    {
        get => false;
        set { }
    }

    public bool HasMultiplePlayTypes
    {
        get => false;
        set { }
    }

    public bool SupportsLeaderboardsNavigation => false;

    public IReportRow? ParentRow => null;

    public bool SupportsVideoNavigation => false;

    public bool HasAllPlayersAndAllPlayTypesExpanded()
    {
        return false;
    }

    /// <summary>
    /// Always false, so RowUtils.GetCollapsedPlayTypePlayerChildren matches no rows against this
    /// one.
    /// </summary>
    public bool PlayTypeEquals(int[] otherPlays)
    {
        return false;
    }

    /// <summary>
    /// Throws for any input, together with the next two methods. The row cannot be filled from
    /// another row, reparented, or promoted by RowUtils.UpdateRowIfSingleChildPlayType, which calls
    /// ClearParentRowAndSetLeaderboardSupport and UpdateParentRow.
    /// </summary>
    public void PopulateWith(IReportRow rootRow)
    {
        throw new NotSupportedException();
    }

    public void UpdateParentRow(IReportRow parentRow)
    {
        throw new NotSupportedException();
    }

    public void ClearParentRowAndSetLeaderboardSupport(bool supportsLeaderboardsNavigation)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Returns a new value on each call, built from three zero arguments.
    /// </summary>
    private ReportValue GetEmptyValue()
    {
        return new(0, 0, 0);
    }
}
