/*
 * Filters multi-game at-bat events by the quality of the batted ball, offering Hard, Medium, Soft
 * and VerySoft as facets in that order. The facet list comes from the enum alone, so building it
 * with no events at construction is enough. Selections round-trip through
 * DataFilterSelectionState.BipHardnesses. Summaries show the selected values as long or short
 * resource texts.
 */
using System;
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
using static Pelberia.Baseball.Model.Games.HitQuality;
using static System.ModelContract;
using DataFilterTexts = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BipHardnessFilter : DataFilterValueFacetGroup<HitQuality>
{
    private readonly DataFilter _dataFilter;

    internal BipHardnessFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, HitQuality>(IsFiltered));
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        // ShortSummary depends on Selected, so a change notification is raised whenever the
        // selection changes.
        Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }

    /// <summary>
    /// Sort key for the facets. The four offered values take 1 to 4, and any other value gets
    /// int.MaxValue and sorts after them.
    /// </summary>
    private static int GetOrder(HitQuality value) => value switch
    {
        Hard => 1,
        Medium => 2,
        Soft => 3,
        VerySoft => 4,
        _ => int.MaxValue
    };

    public override string Summary => $"\n{DataFilterTexts.BipHardness}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s, true)));

    /// <summary>
    /// isShort picks the abbreviated text used by ShortSummary. VeryHard has no case here, so it
    /// throws like any undefined value.
    /// </summary>
    private static string EnumToString(HitQuality value, bool isShort = true) => value switch
    {
        HitQuality.None => DataFilterTexts.None,
        Hard => isShort ? DataFilterTexts.H : DataFilterTexts.Hard,
        Medium => isShort ? DataFilterTexts.M : DataFilterTexts.Medium,
        Soft => isShort ? DataFilterTexts.S : DataFilterTexts.Soft,
        VerySoft => isShort ? DataFilterTexts.VS : DataFilterTexts.VerySoft,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// None and VeryHard are removed before ordering, and items is ignored.
    /// </summary>
    protected override IEnumerable<HitQuality> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
        EnumHelper.GetValues<HitQuality>().Except(None, VeryHard).OrderBy(GetOrder);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.BipHardnesses);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.BipHardnesses = Selected.ToArray();
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, HitQuality value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                PracticeSessionType.SoftwareTutorial, PracticeSessionType.OverlayedByTutorial))
        {
            return true;
        }

        // && binds tighter than ||. An event is kept for comparison only if it is the last pitch
        // of its at-bat, or the mode is BipMapView and the session is OverlayedByTutorial. Any
        // other event returns true.
        if (!(_dataFilter.Mode == DataFilterMode.BipMapView &&
              atBatEvent.AtBat.InningHalf.Inning.Game.SessionType == PracticeSessionType.OverlayedByTutorial ||
              atBatEvent.IsLastPitchInAtBat))
        {
            return true;
        }

        // Example: an event with HitQuality Medium gives false against the Medium facet and true
        // against Hard.
        return atBatEvent.HitQuality != value;
    }
}
