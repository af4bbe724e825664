using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using static Pelberia.Baseball.App.Converters;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using FieldingReport = Pelberia.Baseball.Model.DataPanel.FieldingReport;

namespace Pelberia.Baseball.App.DataPanel.Fielding;

public sealed class FieldingPopupView : ReportViewControl<FieldingReportViewModel>
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Pelberia.Controls.DataGrid dataGridFieldingPopup;

    public FieldingPopupView()
    {
        InitializeComponent();

        var thickness = new Thickness(0, 0, 1, 0);

        foreach (var column in dataGridFieldingPopup.Columns.Skip(dataGridFieldingPopup.FrozenColumnCount))
        {
            var members = column.Binding.GetBindingPath().Split('.').ToArray();

            // When clicked, run the command for this column
            column.CellCommandBinding = new Binding
            {
                Path = "VideoCommand"
            };

            // When clicked, send the name and stat
            column.CellCommandParameterBinding = Enum.Parse(
                typeof(FieldingReportColumn),
                members[1] + members[2]);

            column.CellBorderThickness = thickness;
        }
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true) {
        if (loadXaml) {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        global::Avalonia.Controls.INameScope nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope((global::Avalonia.LogicalTree.ILogical)this);
        this.dataGridFieldingPopup = (nameScope != null ? global::Avalonia.Controls.NameScopeExtensions.Find<global::Pelberia.Controls.DataGrid>((global::Avalonia.Controls.INameScope)nameScope, "dataGridFieldingPopup") : null)!;
    }
}
