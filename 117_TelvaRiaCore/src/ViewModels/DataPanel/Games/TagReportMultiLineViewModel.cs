/*
 * Presents one tag report line built from two report rows: the first item is the root row and the
 * second is the sub row. Each statistic is a combined value made by applying one getter to both
 * rows, with counts built through CreateForValue and ratios or percentages through
 * CreateForConstValue. Ordering and navigation flags come from the root row alone. Possessions
 * percentage is the only value that changes after construction: when children are updated, each
 * multi-line child recomputes its rows against the rows at the same index here, then rebuilds its
 * own combined value.
 */
using ReactiveUI;
using TelvaRia.Model.Reporting;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.DataPanel.Games;

public class TagReportMultiLineViewModel : TagReportLineViewModel
{
    /// <summary>
    /// Row whose ordering and navigation flags this line reports as its own.
    /// </summary>
    private readonly IReportRow _rootItem;
    /// <summary>
    /// Second row, paired with the root row in every combined value.
    /// </summary>
    private readonly IReportRow _subItem;

    private readonly MultiLineReportValue _possessions;
    private readonly MultiLineReportValue _pointsMade;
    private readonly MultiLineReportValue _ppp;

    private readonly MultiLineReportValue _turnover;
    private readonly MultiLineReportValue _turnoverPercentage;

    private readonly MultiLineReportValue _shotAttempt;
    private readonly MultiLineReportValue _shotMade;
    private readonly MultiLineReportValue _shotMiss;
    private readonly MultiLineReportValue _fieldGoalPercentage;
    private readonly MultiLineReportValue _adjustedFieldGoalPercentage;

    private readonly MultiLineReportValue _shot2Attempt;
    private readonly MultiLineReportValue _shot2Made;
    private readonly MultiLineReportValue _shot2Miss;
    private readonly MultiLineReportValue _shot2Percentage;

    private readonly MultiLineReportValue _shot3Attempt;
    private readonly MultiLineReportValue _shot3Made;
    private readonly MultiLineReportValue _shot3Miss;
    private readonly MultiLineReportValue _shot3Percentage;

    private readonly MultiLineReportValue _ftAttempt;
    private readonly MultiLineReportValue _ftMade;
    private readonly MultiLineReportValue _ftMiss;
    private readonly MultiLineReportValue _ftPercentage;

    private readonly MultiLineReportValue _assist;
    private readonly MultiLineReportValue _assistToTurnovers;

    private readonly MultiLineReportValue _steal;
    private readonly MultiLineReportValue _stolen;
    private readonly MultiLineReportValue _stealPercentage;

    private readonly MultiLineReportValue _block;
    private readonly MultiLineReportValue _blocked;
    private readonly MultiLineReportValue _blockPercentage;

    private readonly MultiLineReportValue _defReb;
    private readonly MultiLineReportValue _offReb;
    private readonly MultiLineReportValue _totReb;

    private readonly MultiLineReportValue _foul;
    private readonly MultiLineReportValue _shootingFoulPercentage;

    private readonly MultiLineReportValue _scorePercentage;

    private readonly MultiLineReportValue _plusOne;
    private readonly MultiLineReportValue _plusOnePercentage;

    /// <summary>
    /// Left writable because it is replaced when possession percentages are recomputed.
    /// </summary>
    private MultiLineReportValue _possessionsPercentage;

    public TagReportMultiLineViewModel(TagReport model, TagPlaceholder expression,
        IReadOnlyCollection<IReportRow> items) : base(model, expression, false)
    {
        // Items must hold at least two rows: First throws on an empty collection and ElementAt(1)
        // throws when only one row is given. Any further rows are kept in Items but take no part
        // in the values built below.
        _rootItem = items.First();
        _subItem = items.ElementAt(1);
        Items = items;

        // Each field takes the same statistic from both rows; counts use CreateReportValue and
        // ratios use CreateReportConstValue, a split the getters below keep as well.
        _possessions = CreateReportValue(row => row.Possessions, _rootItem, _subItem);
        _possessionsPercentage = CreateReportConstValue(row => row.PossessionsPercentage, _rootItem, _subItem);
        _pointsMade = CreateReportValue(row => row.PointsMade, _rootItem, _subItem);
        _ppp = CreateReportConstValue(row => row.Ppp, _rootItem, _subItem);
        _turnover = CreateReportValue(row => row.Turnover, _rootItem, _subItem);
        _turnoverPercentage = CreateReportConstValue(row => row.TurnoverPercentage, _rootItem, _subItem);
        _shotAttempt = CreateReportValue(row => row.ShotAttempt, _rootItem, _subItem);
        _shotMade = CreateReportValue(row => row.ShotMade, _rootItem, _subItem);
        _shotMiss = CreateReportValue(row => row.ShotMiss, _rootItem, _subItem);
        _fieldGoalPercentage = CreateReportConstValue(row => row.FieldGoalPercentage, _rootItem, _subItem);
        _adjustedFieldGoalPercentage = CreateReportConstValue(row => row.AdjustedFieldGoalPercentage, _rootItem, _subItem);
        _shot2Attempt = CreateReportValue(row => row.Shot2Attempt, _rootItem, _subItem);
        _shot2Made = CreateReportValue(row => row.Shot2Made, _rootItem, _subItem);
        _shot2Miss = CreateReportValue(row => row.Shot2Miss, _rootItem, _subItem);
        _shot2Percentage = CreateReportConstValue(row => row.Shot2Percentage, _rootItem, _subItem);
        _shot3Attempt = CreateReportValue(row => row.Shot3Attempt, _rootItem, _subItem);
        _shot3Made = CreateReportValue(row => row.Shot3Made, _rootItem, _subItem);
        _shot3Miss = CreateReportValue(row => row.Shot3Miss, _rootItem, _subItem);
        _shot3Percentage = CreateReportConstValue(row => row.Shot3Percentage, _rootItem, _subItem);
        _ftAttempt = CreateReportValue(row => row.FtAttempt, _rootItem, _subItem);
        _ftMade = CreateReportValue(row => row.FtMade, _rootItem, _subItem);
        _ftMiss = CreateReportValue(row => row.FtMiss, _rootItem, _subItem);
        _ftPercentage = CreateReportConstValue(row => row.FtPercentage, _rootItem, _subItem);
        _assist = CreateReportValue(row => row.Assist, _rootItem, _subItem);
        _assistToTurnovers = CreateReportConstValue(row => row.AssistToTurnovers, _rootItem, _subItem);
        _steal = CreateReportValue(row => row.Steal, _rootItem, _subItem);
        _stolen = CreateReportValue(row => row.Stolen, _rootItem, _subItem);
        _stealPercentage = CreateReportConstValue(row => row.StealPercentage, _rootItem, _subItem);
        _block = CreateReportValue(row => row.Block, _rootItem, _subItem);
        _blocked = CreateReportValue(row => row.Blocked, _rootItem, _subItem);
        _blockPercentage = CreateReportConstValue(row => row.BlockPercentage, _rootItem, _subItem);
        _defReb = CreateReportValue(row => row.DefReb, _rootItem, _subItem);
        _offReb = CreateReportValue(row => row.OffReb, _rootItem, _subItem);
        _totReb = CreateReportValue(row => row.TotReb, _rootItem, _subItem);
        _foul = CreateReportValue(row => row.Foul, _rootItem, _subItem);
        _shootingFoulPercentage = CreateReportConstValue(row => row.ShootingFoulPercentage, _rootItem, _subItem);
        _scorePercentage = CreateReportConstValue(row => row.ScorePercentage, _rootItem, _subItem);
        _plusOne = CreateReportValue(row => row.PlusOne, _rootItem, _subItem);
        _plusOnePercentage = CreateReportConstValue(row => row.PlusOnePercentage, _rootItem, _subItem);
    }

    /// <summary>
    /// Builds a sub line under parentRow that starts with an empty Children list rather than none.
    /// </summary>
    public static TagReportMultiLineViewModel CreateMultiSubLine(IReportRow parentRow, TagReport model,
        TagPlaceholder expression, IReadOnlyCollection<IReportRow> items) => new(model, expression, items)
    {
        ParentRow = parentRow,
        Children = new List<IReportRow>()
    };

    /// <summary>
    /// Index positions here are matched against a parent line's Items when possession percentages
    /// are recomputed, so order matters.
    /// </summary>
    public IReadOnlyCollection<IReportRow> Items { get; }

    public override ReportValue Possessions => _possessions;

    public override ReportValue PossessionsPercentage
    {
        get => _possessionsPercentage;
        set
        {
            // Anything that is not a MultiLineReportValue, null included, is ignored and the
            // current value kept.
            if (value is not MultiLineReportValue mlValue)
                return;

            // Raises a change only when the new value differs from the stored one.
            this.RaiseAndSetIfChanged(ref _possessionsPercentage, mlValue);
        }
    }

    public override ReportValue PointsMade => _pointsMade;
    public override ReportValue Ppp => _ppp;

    public override ReportValue Turnover => _turnover;
    public override ReportValue TurnoverPercentage => _turnoverPercentage;

    public override ReportValue ShotAttempt => _shotAttempt;
    public override ReportValue ShotMade => _shotMade;
    public override ReportValue ShotMiss => _shotMiss;
    public override ReportValue FieldGoalPercentage => _fieldGoalPercentage;
    public override ReportValue AdjustedFieldGoalPercentage => _adjustedFieldGoalPercentage;

    public override ReportValue Shot2Attempt => _shot2Attempt;
    public override ReportValue Shot2Made => _shot2Made;
    public override ReportValue Shot2Miss => _shot2Miss;
    public override ReportValue Shot2Percentage => _shot2Percentage;

    public override ReportValue Shot3Attempt => _shot3Attempt;
    public override ReportValue Shot3Made => _shot3Made;
    public override ReportValue Shot3Miss => _shot3Miss;
    public override ReportValue Shot3Percentage => _shot3Percentage;

    public override ReportValue FtAttempt => _ftAttempt;
    public override ReportValue FtMade => _ftMade;
    public override ReportValue FtMiss => _ftMiss;
    public override ReportValue FtPercentage => _ftPercentage;

    public override ReportValue Assist => _assist;
    public override ReportValue AssistToTurnovers => _assistToTurnovers;

    public override ReportValue Steal => _steal;
    public override ReportValue Stolen => _stolen;
    public override ReportValue StealPercentage => _stealPercentage;

    public override ReportValue Block => _block;
    public override ReportValue Blocked => _blocked;
    public override ReportValue BlockPercentage => _blockPercentage;

    public override ReportValue DefReb => _defReb;
    public override ReportValue OffReb => _offReb;
    public override ReportValue TotReb => _totReb;

    public override ReportValue Foul => _foul;
    public override ReportValue ShootingFoulPercentage => _shootingFoulPercentage;

    public override ReportValue ScorePercentage => _scorePercentage;

    public override ReportValue PlusOne => _plusOne;
    public override ReportValue PlusOnePercentage => _plusOnePercentage;

    /// <summary>
    /// Sorting and navigation follow the root row; the sub row has no say.
    /// </summary>
    public override IReportRowOrder Order => _rootItem.Order;
    public override bool SupportsLeaderboardsNavigation => _rootItem.SupportsLeaderboardsNavigation;
    public override bool SupportsVideoNavigation => _rootItem.SupportsVideoNavigation;

    /// <summary>
    /// Recomputes possession percentages for multi-line children only, row by row against this
    /// line's rows, and then has each child rebuild its combined value.
    /// </summary>
    protected override void UpdateChildrenPossessionsPercentage()
    {
        // With no children there is nothing to recompute.
        if (ImmediateChildren == null)
            return;

        // Children of any other type are skipped and keep their percentages.
        foreach (var multiLineViewModel in ImmediateChildren.OfType<TagReportMultiLineViewModel>())
        {
            // Pairs each child row with its position so it can be divided by this line's row at
            // the same position; a child with more rows than this line makes ElementAt throw.
            foreach (var (row, index) in multiLineViewModel.Items.Select((row, index) => (row, index)))
            {
                // The zero check uses this line's combined total, while the divisor is the row at
                // the same index. For example, 12 possessions in the child row against 48 in the
                // matching row gives 12 / 48 * 100 = 25; a combined total of zero gives NaN.
                var value = Possessions.Total != 0
                    ? row.Possessions.Total / Items.ElementAt(index).Possessions.Total * 100
                    : double.NaN;
                // Writes a fresh constant value into the child's row, replacing what it held
                // before.
                row.PossessionsPercentage = new ReportConstValue(value);
            }

            // The child's combined value was built from its rows' old percentages, so it is
            // rebuilt here after all of its rows are written.
            multiLineViewModel.UpdatePossessionsPercentage();
        }
    }

    private void UpdatePossessionsPercentage()
    {
        // Assigning through the property raises the change notification when the rebuilt value
        // differs.
        PossessionsPercentage = CreateReportConstValue(row => row.PossessionsPercentage, _rootItem, _subItem);
    }

    /// <summary>
    /// Combines the getter's value from both rows into a value for a count statistic.
    /// </summary>
    private static MultiLineReportValue CreateReportValue(Func<IReportRow, ReportValue> valueGetter,
        IReportRow mainRow, IReportRow subRow)
    {
        return MultiLineReportValue.CreateForValue(valueGetter, mainRow, subRow);
    }

    /// <summary>
    /// Same as CreateReportValue but builds the constant kind used for ratios and percentages.
    /// </summary>
    private static MultiLineReportConstValue CreateReportConstValue(Func<IReportRow, ReportValue> valueGetter,
        IReportRow mainRow, IReportRow subRow)
    {
        return MultiLineReportConstValue.CreateForConstValue(valueGetter, mainRow, subRow);
    }
}
