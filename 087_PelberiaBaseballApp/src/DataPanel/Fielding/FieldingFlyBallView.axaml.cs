/*
 * Sets up the fielding fly-ball report grid: after the XAML loads, each column after the frozen
 * ones gets the row's VideoCommand, a FieldingReportColumn value parsed from the column's binding
 * path as its parameter, and a right-only border.
 */
using Avalonia.Controls;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Fielding;

public sealed class FieldingFlyBallView : ReportViewControl<FieldingReportViewModel> 
{
    internal global::Pelberia.Controls.DataGrid dataGridFieldingFlyBall;

    public FieldingFlyBallView()
    {
        InitializeComponent();

        // One Thickness instance is shared by every value column, giving each a one-pixel right
        // border and no other edges.
        var rightThickness = new Thickness(0, 0, 1, 0);
        // Skips the frozen player column, which has no value binding to parse.
        foreach (var column in dataGridFieldingFlyBall.Columns.Skip(dataGridFieldingFlyBall.FrozenColumnCount))
        {
            var path = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand");
            // A binding like "Model.FlyBall.BIPOut" yields "FlyBallBIPOut", which must name a
            // FieldingReportColumn member, or Enum.Parse throws.
            column.CellCommandParameterBinding = Enum.Parse(typeof(FieldingReportColumn), path[1] + path[2]);
            column.CellBorderThickness = rightThickness;
        }
    }

    /// <summary>
    /// The constructor's column loop needs dataGridFieldingFlyBall found here by name after
    /// loading.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        global::Avalonia.Controls.INameScope nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        dataGridFieldingFlyBall = nameScope?.Find<global::Pelberia.Controls.DataGrid>("dataGridFieldingFlyBall");
    }
}
