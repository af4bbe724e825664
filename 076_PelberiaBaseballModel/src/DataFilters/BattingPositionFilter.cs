/*
 * Filters multi-game at-bat events by the fielding position the batter held, using a static table
 * that maps each option to a set of field positions. InitBattingPositionFilter fills that table
 * and must run before any filtering, because IsFiltered indexes it directly. Each instance builds
 * its facets once from the option enum and ignores event data. The summary text follows the
 * selection, and selections round-trip through DataFilterSelectionState.BattingPositions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using static System.ModelContract;
using static Pelberia.Helpers;
using DataFilterTexts = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BattingPositionFilter : DataFilterValueFacetGroup<BattingPositionFilterOption>
{
    /// <summary>
    /// Shared by every instance. The key is an option, and the value is the set of batter positions
    /// that satisfy that option.
    /// </summary>
    internal static readonly Dictionary<BattingPositionFilterOption, ICollection<FieldPosition>> Mapping = [];

    private readonly DataFilter _dataFilter;

    /// <summary>
    /// Dictionary.Add throws ArgumentException on an existing key, so this runs once; a second call
    /// throws. When isBaseball is true the combined option uses DesignatedHitter, otherwise
    /// ExtraHitter; ExtraPlayer is in the set either way.
    /// </summary>
    public static void InitBattingPositionFilter(bool isBaseball)
    {
        // Initializes the mappings for batting position filter options to corresponding field positions.
        InitializeMapping(BattingPositionFilterOption.None, FieldPosition.Unknown);
        InitializeMapping(BattingPositionFilterOption.AsPitcher, FieldPosition.Pitcher);
        InitializeMapping(BattingPositionFilterOption.AsCatcher, FieldPosition.Catcher);
        InitializeMapping(BattingPositionFilterOption.AsFirstBase, FieldPosition.FirstBase);
        InitializeMapping(BattingPositionFilterOption.AsSecondBase, FieldPosition.SecondBase);
        InitializeMapping(BattingPositionFilterOption.AsThirdBase, FieldPosition.ThirdBase);
        InitializeMapping(BattingPositionFilterOption.AsShortStop, FieldPosition.ShortStop);
        InitializeMapping(BattingPositionFilterOption.AsLeftField, FieldPosition.LeftFielder);
        InitializeMapping(BattingPositionFilterOption.AsCenterField, FieldPosition.CenterFielder);
        InitializeMapping(BattingPositionFilterOption.AsRightField, FieldPosition.RightFielder);
        // This option holds two positions, so a batter at either one satisfies it.
        InitializeMapping(
            BattingPositionFilterOption.AsDesignatedOrExtraHitterAndPlayer,
            isBaseball ? FieldPosition.DesignatedHitter : FieldPosition.ExtraHitter,
            FieldPosition.ExtraPlayer
        );
        InitializeMapping(BattingPositionFilterOption.AsPinchHitter, FieldPosition.PinchHitter);
        
        // In case there are any missing mappings, initialize them with an empty set of field positions.
        Pelberia.Helpers.DoNow(Enum.GetValues(typeof(BattingPositionFilterOption))
                .Cast<BattingPositionFilterOption>()
                .Where(value => !Mapping.ContainsKey(value)), value =>
            {
                // An option given no positions gets an empty set. All over an empty set is true,
                // so IsFiltered returns true for every event under that option.
                InitializeMapping(value);
            }
        );
    }

    internal BattingPositionFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BattingPositionFilterOption>(IsFiltered));
        // Calls the base directly because the override below is empty. Facets are built here once,
        // from the enum alone.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        // ShortSummary is computed from Selected, so its change notification is raised by hand
        // whenever the selection changes.
        Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }

    /// <summary>
    /// Calls through this override do nothing, so the facets built in the constructor stay as they
    /// are.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    /// <summary>
    /// Ignores items and yields every option except None, so None is never offered as a facet.
    /// </summary>
    protected override IEnumerable<BattingPositionFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        return ((BattingPositionFilterOption[])Enum.GetValues(typeof(BattingPositionFilterOption))).Except(
            BattingPositionFilterOption.None
        );
    }

    /// <summary>
    /// Starts with a newline so it appears on its own line when several filter summaries are
    /// joined.
    /// </summary>
    public override string Summary => $"\n{DataFilterTexts.HittersPosition}: {ShortSummary}";

    public override string ShortSummary
    {
        get => string.Join(", ", Selected.Select(EnumToString));
    }

    /// <summary>
    /// The combined hitter option covers more than one position, so it uses a resource text instead
    /// of one abbreviation. An undefined enum value throws.
    /// </summary>
    private static string EnumToString(BattingPositionFilterOption value) => value switch
    {
        BattingPositionFilterOption.None => FieldPosition.Unknown.GetAbbreviation(),
        
        BattingPositionFilterOption.AsPitcher => FieldPosition.Pitcher.GetAbbreviation(),
        BattingPositionFilterOption.AsCatcher => FieldPosition.Catcher.GetAbbreviation(),
        BattingPositionFilterOption.AsFirstBase => FieldPosition.FirstBase.GetAbbreviation(),
        BattingPositionFilterOption.AsSecondBase => FieldPosition.SecondBase.GetAbbreviation(),
        BattingPositionFilterOption.AsThirdBase => FieldPosition.ThirdBase.GetAbbreviation(),
        BattingPositionFilterOption.AsShortStop => FieldPosition.ShortStop.GetAbbreviation(),
        BattingPositionFilterOption.AsLeftField => FieldPosition.LeftFielder.GetAbbreviation(),
        BattingPositionFilterOption.AsCenterField => FieldPosition.CenterFielder.GetAbbreviation(),
        BattingPositionFilterOption.AsRightField => FieldPosition.RightFielder.GetAbbreviation(),
        BattingPositionFilterOption.AsDesignatedOrExtraHitterAndPlayer => DataFilterTexts.DesignatedOrExtraHitterAndPlayer,
        BattingPositionFilterOption.AsPinchHitter => FieldPosition.PinchHitter.GetAbbreviation(),

        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    private static void InitializeMapping(BattingPositionFilterOption option, params FieldPosition[] results)
    {
        Mapping.Add(option, new HashSet<FieldPosition>(results));
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        // Stores the current selection as an array, which LoadSelection later hands back to
        // SelectFrom.
        selectionState.BattingPositions = Selected.ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.BattingPositions);
    }

    /// <summary>
    /// Returns true when the mode filters the session as a software tutorial, or when the batter's
    /// position is outside the option's set. A null BatterShift counts as Unknown. Example: a
    /// batter at Catcher under AsCatcher gives the set {Catcher}; All(x != Catcher) is false, so
    /// the result is false. Under AsPinchHitter the result is true.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BattingPositionFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);
        
        return _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                   PracticeSessionType.SoftwareTutorial) ||
               Mapping[value].All(x => (atBatEvent.BatterShift?.Position ?? FieldPosition.Unknown) != x);
    }
}
