/*
 * Loads the fly-ball grid from XAML, then makes each non-frozen column's cells run the row's
 * VideoCommand, passing a HittingApproachReportColumn value parsed from that column's binding
 * path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;

using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Hitting;

public sealed class HittingFlyBallView : ReportViewControl<HittingApproachReportLineViewModel>
{
    internal Pelberia.Controls.DataGrid dataGridHittingFlyBall;

    public HittingFlyBallView()
    {
        // Must run first so dataGridHittingFlyBall is set before its columns are read.
        InitializeComponent();

        var newThickness = new Thickness(0, 0, 1, 0);
        foreach (var column in dataGridHittingFlyBall.Columns.Skip(dataGridHittingFlyBall.FrozenColumnCount))
        {
            var path = column.Binding.GetBindingPath().Split('.').ToArray();
            
            column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
            // Joins the second and third path segments, e.g. "Line.Fly.Pull" gives "FlyPull";
            // fewer than three segments, or a name with no enum member, throws.
            column.CellCommandParameterBinding = Enum.Parse(typeof(HittingApproachReportColumn), path[1] + path[2]);
            column.CellBorderThickness = newThickness;
        }
    }
    
    [MemberNotNull(nameof(dataGridHittingFlyBall))]
    public void InitializeComponent(bool loadXaml = true) {
        if (loadXaml) {
            AvaloniaXamlLoader.Load(this);
        }
        this.dataGridHittingFlyBall = this.FindNameScope()?.Find<Pelberia.Controls.DataGrid>("dataGridHittingFlyBall");
    }
}
