/*
 * Loads the two-strikes baserunning grid and wires each non-frozen column so its cells bind to a
 * VideoCommand, with an enum value parsed from the column's binding path as the parameter.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Baserunning;

/// <summary>
/// Interaction logic for BaserunningTwoStrikesView.xaml
/// </summary>
public partial class BaserunningTwoStrikesView : ReportViewControl<BaserunningReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataGridTwoStrikes => this.FindControl<Pelberia.Controls.DataGrid>("dataGridTwoStrikes")!;

    /// <summary>
    /// Initializes a new instance of the <see cref="BaserunningTwoStrikesView"/> class.
    /// </summary>
    public BaserunningTwoStrikesView()
    {
        // Must run first, since the grid and its columns only exist once the markup is loaded.
        InitializeComponent();

        // A single instance draws only a right-hand divider on every wired column.
        var borderThickness = new Thickness(0, 0, 1, 0);
        foreach (var column in dataGridTwoStrikes.Columns.Skip(dataGridTwoStrikes.FrozenColumnCount))
        {
            // ReSharper disable once PossibleNullReferenceException
            var path = column.Binding.GetBindingPath().Split('.');
            (string countSit, string statType) = (path[1], path[2]);
            column.CellCommandBinding = new Binding("VideoCommand");
            // The second and third path segments are joined, so a path "a.B.C" parses "BC";
            // Enum.Parse throws if no member has that name.
            column.CellCommandParameterBinding = Enum.Parse(typeof(BaserunningReportColumn), countSit + statType);
            column.CellBorderThickness = borderThickness;
        }
    }
}
