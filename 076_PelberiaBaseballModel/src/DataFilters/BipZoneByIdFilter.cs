/*
 * Filters at-bat events by the field zone the ball went to, testing each event's FieldZone value
 * against the selected zones. The zone facets are built once in the constructor and never rebuilt,
 * because this class's CreateFacets override does nothing. Events from practice sessions that the
 * filter mode rules out are excluded before the zone selection is consulted. The selection
 * round-trips through DataFilterSelectionState.FieldZones, and EnumToString supplies the display
 * text for both summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Practice;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;
public sealed class BipZoneByIdFilter : DataFilterValueFacetGroup<FieldZone>
{
    private readonly DataFilter _dataFilter;

    internal BipZoneByIdFilter(DataFilter dataFilter)
    {
        // IsFiltered reads Mode from this on every call.
        _dataFilter = dataFilter;

        // Each event's FieldZone is the value the zone facets are tested against.
        Init((IMultiGameAtBatEvent atBatEvent) => atBatEvent.FieldZone);
        // Calls the base version directly because this class's own CreateFacets override is empty;
        // the empty items are enough because BuildDistinctValues ignores them.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
    }

    /// <summary>
    /// Left empty, so later calls with new events leave the fixed zone facets and their current
    /// selection untouched.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    /// <summary>
    /// Both summaries list the same names, since EnumToString has a single form; only Summary adds
    /// the localized label in front.
    /// </summary>
    public override string Summary => DataFilterResources.BipZone + ": " +
        string.Join(", ", Selected.Select(EnumToString));

    public override string ShortSummary =>
        string.Join(", ", Selected.Select(s => EnumToString(s)));

    /// <summary>
    /// Unknown is never offered as a facet, but it still has display text in EnumToString. The facets
    /// are the field's 24 zones (1 to 24, the zones FieldZonesControl draws); the names the enum holds
    /// after them are the other filters' and reports'.
    /// </summary>
    protected override IEnumerable<FieldZone> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // Enum values compare by their numeric value, so the cut-off depends on the enum's
        // declaration order; ToArray fixes the list when the facets are built.
        return Enum.GetValues(typeof(FieldZone)).Cast<FieldZone>().Except([FieldZone.Unknown]).Where(z => z <= FieldZone.HomeRunRightFoulLine).ToArray();
    }

    protected override IValueFilterFacet<IMultiGameAtBatEvent, FieldZone> CreateFacet(FieldZone model,
        Func<string>? getName = null,
        bool selected = false)
    {
        // getName is ignored; every facet is a FieldZoneFacet that shares the group's
        // ValuePredicate and takes the requested initial selection.
        return new FieldZoneFacet(this, model, ValuePredicate, selected);
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));

        // Reads State.FieldZones, the same property that TrueSaveSelectionState writes.
        SelectFrom(source.State.FieldZones);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));

        // The collection expression copies Selected into a new collection, so later selection
        // changes don't alter the saved state.
        selectionState.FieldZones = [.. Selected];
    }

    /// <summary>
    /// Static and internal, so it needs no filter instance. An unlisted value returns the Unknown
    /// text instead of throwing, unlike BipTypeFilter's EnumToString.
    /// </summary>
    internal static string EnumToString(FieldZone fieldZone)
    {
        switch (fieldZone)
        {
            case FieldZone.Unknown:
                return DataFilterResources.Unknown;

            case FieldZone.InfieldLeft:
                return DataFilterResources.InfieldLeft;

            case FieldZone.InfieldCenter:
                return DataFilterResources.InfieldCenter;

            case FieldZone.InfieldRight:
                return DataFilterResources.InfieldRight;

            case FieldZone.OutfieldLeft:
                return DataFilterResources.OutfieldLeft;

            case FieldZone.OutfieldLeftCenter:
                return DataFilterResources.OutfieldLeftCenter;

            case FieldZone.OutfieldCenter:
                return DataFilterResources.OutfieldCenter;

            case FieldZone.OutfieldRightCenter:
                return DataFilterResources.OutfieldRightCenter;

            case FieldZone.OutfieldRight:
                return DataFilterResources.OutfieldRight;

            case FieldZone.FoulTerritoryInfieldLeft:
                return DataFilterResources.FoulTerritoryInfieldLeft;

            case FieldZone.FoulTerritoryInfieldRight:
                return DataFilterResources.FoulTerritoryInfieldRight;

            case FieldZone.FoulTerritoryOutfieldLeft:
                return DataFilterResources.FoulTerritoryOutfieldLeft;

            case FieldZone.FoulTerritoryOutfieldRight:
                return DataFilterResources.FoulTerritoryOutfieldRight;

            case FieldZone.InfieldLeftFoulLine:
                return DataFilterResources.InfieldLeftFoulLine;

            case FieldZone.InfieldRightFoulLine:
                return DataFilterResources.InfieldRightFoulLine;

            case FieldZone.OutfieldLeftFoulLine:
                return DataFilterResources.OutfieldLeftFoulLine;

            case FieldZone.OutfieldRightFoulLine:
                return DataFilterResources.OutfieldRightFoulLine;

            case FieldZone.HomePlate:
                return DataFilterResources.HomePlate;

            case FieldZone.HomeRunLeft:
                return DataFilterResources.HomeRunLeft;

            case FieldZone.HomeRunLeftCenter:
                return DataFilterResources.HomeRunLeftCenter;

            case FieldZone.HomeRunCenter:
                return DataFilterResources.HomeRunCenter;

            case FieldZone.HomeRunRightCenter:
                return DataFilterResources.HomeRunRightCenter;

            case FieldZone.HomeRunRight:
                return DataFilterResources.HomeRunRight;

            case FieldZone.HomeRunLeftFoulLine:
                return DataFilterResources.HomeRunLeftFoulLine;

            case FieldZone.HomeRunRightFoulLine:
                return DataFilterResources.HomeRunRightFoulLine;

            default:
                return DataFilterResources.Unknown;
        }
    }

    /// <summary>
    /// Short-circuits: events from practice sessions the mode rules out are excluded without
    /// consulting the zone selection in base.IsFiltered.
    /// </summary>
    public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
    {
        return _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
            PracticeSessionType.SlowMotion, PracticeSessionType.Tracking)
            || base.IsFiltered(atBatEvent);
    }

    /// <summary>
    /// Adds IFieldZoneFacet to the base value facet and declares no members of its own.
    /// </summary>
    private sealed class FieldZoneFacet : ValueFilterFacet<IMultiGameAtBatEvent, FieldZone>, IFieldZoneFacet
    {
        internal FieldZoneFacet(
            IFilterFacetGroup<IMultiGameAtBatEvent> parent,
            FieldZone model,
            IValueFilterPredicate<IMultiGameAtBatEvent, FieldZone> predicate,
            bool selected = false)
            : base(parent, model, predicate, selected)
        {
        }
    }
}
