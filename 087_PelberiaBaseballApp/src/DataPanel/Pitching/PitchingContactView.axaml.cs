/*
 * Loads the pitching contact grid from XAML, then gives every column after the frozen ones a
 * VideoCommand cell binding whose parameter is a PitchReportColumn taken from that column's
 * binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Pitching;

public sealed partial class PitchingContactView : ReportViewControl<PitchReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPitchingContact;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPitchingContact = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingContact");
    }

    public PitchingContactView()
    {
        // Must run first, since it sets the grid field the column loop reads.
        InitializeComponent();

        var columnsToReferenceVideo = dataGridPitchingContact.Columns.Skip(dataGridPitchingContact.FrozenColumnCount);
        var columnPadding = new global::Avalonia.Thickness(0, 0, 1, 0);

        foreach (var column in columnsToReferenceVideo)
        {
            var columnEnum = column.Binding.GetBindingPath().Split('.').ToArray();

            column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
            // Joins the second and third path segments, so path A.B.C parses as member BC; fewer
            // than three segments or no matching member throws.
            column.CellCommandParameterBinding = Enum.Parse(typeof(PitchReportColumn), columnEnum[1] + columnEnum[2]);
            column.CellBorderThickness = columnPadding;
        }
    }
}
