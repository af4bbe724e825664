/*
 * Filters multi-game at-bat events by the batter's practice swing result, keyed on each event's
 * SwingResult, and keeps a localized summary of the chosen results. Facets are built once at
 * construction. Each selection change raises a ShortSummary change notification. The selection is
 * saved to and restored from a DataFilterSelectionState.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;


namespace Pelberia.Baseball.Model.DataFilters;


public class BatterSwingResultFilter : DataFilterValueFacetGroup<PracticeSwingResult>
{
   
    public BatterSwingResultFilter()
    {
        Init(atBatEvent => atBatEvent.SwingResult);

        // Facets are built here through the base implementation from an empty event list, because
        // this class's own CreateFacets override does nothing. Later calls to CreateFacets
        // therefore leave these facets unchanged.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        this.Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(this.ShortSummary));
        });  
    }

    public override string Summary => $"\n{DataFilterResources.BatterSwingResult}: {this.ShortSummary}";

    public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        System.ArgumentNullException.ThrowIfNull(selectionState);
        selectionState.BatterSwingResults = Selected.ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        System.ArgumentNullException.ThrowIfNull(source);

        // If the state or its BatterSwingResults array is missing, the method returns early and
        // the current selection is kept as it is.
        if (source.State?.BatterSwingResults is null)
            return;

        SelectFrom(source.State.BatterSwingResults);
    }

    internal static string EnumToString(PracticeSwingResult value)
    {
        switch (value)
        {
            case PracticeSwingResult.InPlay: return DataFilterResources.InPlay;
            case PracticeSwingResult.Foul: return DataFilterResources.Foul;
            case PracticeSwingResult.Miss: return DataFilterResources.Miss;
            case PracticeSwingResult.Take: return DataFilterResources.TakeValue;
            // Any value other than the four listed throws, so ShortSummary and Summary throw if
            // such a value is ever selected.
            default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }
}
