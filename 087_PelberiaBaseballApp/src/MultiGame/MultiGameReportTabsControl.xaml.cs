/*
 * Loads the XAML, looks up the list box named in it, and passes that list box to Init, except in
 * the designer.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame;

public sealed class MultiGameReportTabsControl : ReportTabsControlBase
{
    internal ListBox sprayChartReportListBox;

    public MultiGameReportTabsControl()
    {
        this.InitializeComponent();
        // Returning here in design mode leaves the list box field set, but Init is not called.
        if (Design.IsDesignMode) return;

        this.Init(this.sprayChartReportListBox);
    }

    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        this.sprayChartReportListBox = this.FindControl<ListBox>("sprayChartReportListBox");
    }
}
