/*
 * Avalonia code-behind for a pitch summary grid. The constructor loads the markup first, because
 * the grid lookup needs the loaded controls. It then binds each non-frozen column's cells to the
 * row's VideoCommand and gives each a right border. For binding paths of two or three segments, it
 * also passes a PitchSummaryReportColumn parsed from the last segment as the command parameter.
 * The static converters share IsGroupHeaderVisible, which marks the lines that open a pitcher or
 * batter group; such lines get top spacing and header text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using DataGrid = Pelberia.Controls.DataGrid;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using System;
using Pelberia.Common;

namespace Pelberia.Baseball.App.DataPanel.PitchSummary;

public sealed partial class GroupedCountsOverallView : ReportViewControl<PitchSummaryReportViewModel>
{
    private void InitializeComponent() => global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    private DataGrid dataGridGroupCounts => this.FindControl<DataGrid>("dataGridGroupCounts")!;

    public GroupedCountsOverallView()
    {
        InitializeComponent();

        var border = new Thickness(0, 0, 1, 0);
        // Frozen leading columns are skipped, so they get no command and no border.
        foreach (var column in dataGridGroupCounts.Columns.Skip(dataGridGroupCounts.FrozenColumnCount))
        {
            // For example, a path "X.Y" gives two parts and parses "Y"; "X.Y.Z" parses "Z".
            // Enum.Parse throws if that segment is not a member name.
            var parts = column.Binding.GetBindingPath().Split('.').ToArray();

            column.CellCommandBinding = new Binding("VideoCommand");
            // Paths of one segment, or of more than three, leave the command parameter unset.
            switch (parts.Count())
            {
                case 2:
                    column.CellCommandParameterBinding = Enum.Parse(typeof(PitchSummaryReportColumn), parts[1] ?? "");
                    break;
                case 3:
                    column.CellCommandParameterBinding = Enum.Parse(typeof(PitchSummaryReportColumn), parts[2] ?? "");
                    break;
            }

            column.CellBorderThickness = border;
        }
    }

    public static IValueConverter BorderConverter { get; } =
        new FuncValueConverter<PitchSummaryReportLineViewModel, Thickness>(value =>
        {
            // Only group-opening lines get 15 units of top spacing; all other lines get zero
            // thickness.
            if (!IsGroupHeaderVisible(value))
            {
                return default;
            }
            return new Thickness(0, 15, 0, 0);
        });


    public static IValueConverter GroupHeaderMarginConverter { get; } =
            new FuncValueConverter<PitchSummaryReportLineViewModel, Thickness>(value =>
            {
                // This value becomes the top margin: -2 on Windows, 2 on macOS and 0 elsewhere,
                // after a fixed left margin of 5.
                var verticalAlignment = 0;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    verticalAlignment = -2;
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    verticalAlignment = 2;
                }

                return new Thickness(5, verticalAlignment, 0, 0);

            });
    public static IValueConverter GroupHeaderConverter { get; } =
        new FuncValueConverter<PitchSummaryReportLineViewModel, string>(value =>
        {
            if (!IsGroupHeaderVisible(value))
            {
                return "";
            }

            // The visibility check admits only LHP and LHH, so LHP lines take the pitchers label
            // and LHH lines the batters label.
            switch (value.Model.OverallAndHand)
            {
                case PitchSummaryReportRow.OverallAndHand.LHP:
                    return DataFilter.Pitchers;
                case PitchSummaryReportRow.OverallAndHand.LHH:
                    return DataFilter.Batters;
            }

            return "";
        });

    public static IValueConverter IsGroupHeaderVisibleConverter { get; } =
        new FuncValueConverter<PitchSummaryReportLineViewModel, bool>(IsGroupHeaderVisible);

    /// <summary>
    /// True only for non-null row lines that open the pitchers' (LHP) or batters' (LHH) group.
    /// </summary>
    private static bool IsGroupHeaderVisible(PitchSummaryReportLineViewModel line)
    {
        if (line == null)
        {
            return false;
        }

        var result = false;
        // Lines that are not rows never show a header, even with LHP or LHH.
        if (line.IsRow)
        {
            switch (line.Model.OverallAndHand)
            {
                case PitchSummaryReportRow.OverallAndHand.LHP:
                case PitchSummaryReportRow.OverallAndHand.LHH:
                    result = true;
                    break;
            }
        }

        return result;
    }
}
