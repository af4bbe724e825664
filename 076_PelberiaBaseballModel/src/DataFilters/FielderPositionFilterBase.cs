/*
 * Lets users pick fielding positions as facets. A static table maps each option to the set of
 * field positions it covers: each single-position option maps to one position, AsINF to the four
 * infield positions and AsOF to the three outfield ones. The constructor installs a predicate,
 * builds the facets once through the base implementation and re-raises ShortSummary whenever the
 * selection changes. The public CreateFacets override does nothing, so the facet list stays as
 * built at construction whatever events are passed later. Subclasses supply the real test by
 * overriding IsFiltered; the base version never reports a match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract class FielderPositionFilterBase : DataFilterValueFacetGroup<FielderPositionFilterOption>
{
    /// <summary>
    /// Filled once by the static constructor and never changed afterwards. None is never added, so
    /// indexing the dictionary with None throws KeyNotFoundException. The values are HashSets, so
    /// checking whether a position belongs to an option is a set lookup.
    /// </summary>
    internal static readonly Dictionary<FielderPositionFilterOption, ICollection<FieldPosition>> Mapping;

    /// <summary>
    /// The shared filter that supplies the mode and the selected fielder ids to subclasses.
    /// </summary>
    protected readonly DataFilter DataFilter;

    static FielderPositionFilterBase()
    {
        Mapping = new Dictionary<FielderPositionFilterOption, ICollection<FieldPosition>>();
        InitializeMapping(FielderPositionFilterOption.AsPitcher, FieldPosition.Pitcher);
        InitializeMapping(FielderPositionFilterOption.AsCatcher, FieldPosition.Catcher);
        InitializeMapping(FielderPositionFilterOption.AsFirstBase, FieldPosition.FirstBaseman);
        InitializeMapping(FielderPositionFilterOption.AsSecondBase, FieldPosition.SecondBaseman);
        InitializeMapping(FielderPositionFilterOption.AsThirdBase, FieldPosition.ThirdBaseman);
        InitializeMapping(FielderPositionFilterOption.AsShortStop, FieldPosition.ShortStop);
        InitializeMapping(FielderPositionFilterOption.AsLeftFielder, FieldPosition.LeftField);
        InitializeMapping(FielderPositionFilterOption.AsCenterFielder, FieldPosition.CenterField);
        InitializeMapping(FielderPositionFilterOption.AsRightFielder, FieldPosition.RightField);
        // A position can sit under both a single option and a group option: FirstBaseman appears
        // under AsFirstBase and under AsINF.
        InitializeMapping(FielderPositionFilterOption.AsINF, FieldPosition.FirstBaseman, FieldPosition.SecondBaseman, FieldPosition.ThirdBaseman,
            FieldPosition.ShortStop);
        InitializeMapping(FielderPositionFilterOption.AsOF, FieldPosition.LeftField, FieldPosition.CenterField, FieldPosition.RightField);
    }

    internal FielderPositionFilterBase(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));
        DataFilter = dataFilter;
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, FielderPositionFilterOption>(IsFiltered));
        // Calls the base version explicitly, because this class's own CreateFacets override is
        // empty and would build nothing.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public IEnumerable<EntityId> SelectedFielderIds => DataFilter.SelectedFielderIds;

    protected string EnumToString(FielderPositionFilterOption value)
        => value switch
        {
            FielderPositionFilterOption.None => Resources.Model.MultiGame.DataFilter.None,
            FielderPositionFilterOption.AsPitcher => Resources.Model.MultiGame.DataFilter.AsPitcher,
            FielderPositionFilterOption.AsCatcher => Resources.Model.MultiGame.DataFilter.AsCatcher,
            FielderPositionFilterOption.AsFirstBase => Resources.Model.MultiGame.DataFilter.AsFirstBase,
            FielderPositionFilterOption.AsSecondBase => Resources.Model.MultiGame.DataFilter.AsSecondBase,
            FielderPositionFilterOption.AsThirdBase => Resources.Model.MultiGame.DataFilter.AsThirdBase,
            FielderPositionFilterOption.AsShortStop => Resources.Model.MultiGame.DataFilter.AsShortStop,
            FielderPositionFilterOption.AsLeftFielder => Resources.Model.MultiGame.DataFilter.AsLeftFielder,
            FielderPositionFilterOption.AsCenterFielder => Resources.Model.MultiGame.DataFilter.AsCentralFielder,
            FielderPositionFilterOption.AsRightFielder => Resources.Model.MultiGame.DataFilter.AsRightFielder,
            FielderPositionFilterOption.AsINF => Resources.Model.MultiGame.DataFilter.AsINF,
            FielderPositionFilterOption.AsOF => Resources.Model.MultiGame.DataFilter.AsOF,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Repeated positions in results collapse in the set. Registering the same option twice throws,
    /// because Dictionary.Add rejects duplicate keys.
    /// </summary>
    private static void InitializeMapping(FielderPositionFilterOption option, params FieldPosition[] results)
        => Mapping.Add(option, new HashSet<FieldPosition>(results));

    /// <summary>
    /// Left empty, so incoming events never alter the facets and preserveSelection has no effect.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items,
        bool preserveSelection = false)
    {
    }

    /// <summary>
    /// Ignores items and returns every declared option except None, in Enum.GetValues order.
    /// </summary>
    protected override IEnumerable<FielderPositionFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => Enum.GetValues(typeof(FielderPositionFilterOption))
            .Cast<FielderPositionFilterOption>()
            .Except([FielderPositionFilterOption.None]);

    protected virtual bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FielderPositionFilterOption value)
        => false;
}
