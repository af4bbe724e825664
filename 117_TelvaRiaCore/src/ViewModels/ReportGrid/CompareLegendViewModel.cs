/*
 * Builds a five-band legend for comparison values centred on zero and fills it from a fixed
 * four-color palette. The palette order is reversed while the applied team filter is defensive, so
 * the outer bands swap ends. Brushes are set once in the constructor and again on each
 * InvertColors change, which the team filter subscription drives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using Pelberia.Common;
using CompareLegendItemViewModel = TelvaRia.Core.ViewModels.ReportGrid.CompareLegendItemViewModel;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class CompareLegendViewModel : ViewModelBase
{
    private bool _invertColors;

    public CompareLegendViewModel(IAppliedFilterStateProvider appliedFilterStateProvider)
    {
        var minLimit = -25;
        var maxLimit = 25;
        // With these limits the bands read: below -25, -25 to -9, -9 to 9, 9 to 25, above 25; open
        // ends use a null min or max.
        var threshold = 9;
        Items = new[]
        {
            new CompareLegendItemViewModel(null, $"<{minLimit}"),
            new CompareLegendItemViewModel(minLimit.ToString(), (-threshold).ToString()),
            new CompareLegendItemViewModel((-threshold).ToString(), threshold.ToString(), thinBorderBrush:"#FFC8D3DF"),
            new CompareLegendItemViewModel(threshold.ToString(), maxLimit.ToString()),
            new CompareLegendItemViewModel($">{maxLimit}", null),
        };
        // Fills the brushes straight away so the bands are colored before any filter value
        // arrives.
        OnInvertColorsChanged();
        appliedFilterStateProvider.ApplyTeamFilter.AsObservable(this, true)
            .SafeSubscribe(filter => InvertColors = filter?.Defensive ?? false)
            .DisposeWith(this);
        // Runs on every InvertColors change, so flipping the filter back restores the normal
        // order.
        this.WhenAnyValue(vm => vm.InvertColors).Subscribe(_ => OnInvertColorsChanged())
            .DisposeWith(this);
    }

    public IReadOnlyCollection<CompareLegendItemViewModel> Items { get; }

    public bool InvertColors
    {
        get => _invertColors;
        private set => this.RaiseAndSetIfChanged(ref _invertColors, value);
    }

    private void OnInvertColorsChanged()
    {
        // Four colors for five bands: the middle band never gets a fill brush.
        var colors = new[]{ "#FFCA0020", "#FFF4A27C", "#FF96CC6A", "#FF0F8040" };
        if (InvertColors)
        {
            colors = colors.Reverse().ToArray();
        }

        // Index 2, the middle band, is skipped and keeps only its thin border; when inverted, item
        // 0 takes the palette's last color and item 4 its first.
        Items.ElementAt(0).Brush = colors.ElementAt(0);
        Items.ElementAt(1).Brush = colors.ElementAt(1);
        Items.ElementAt(3).Brush = colors.ElementAt(2);
        Items.ElementAt(4).Brush = colors.ElementAt(3);
    }
}
