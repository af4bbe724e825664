/*
 * Loads the control's markup, finds the spray chart list box by name, and passes it to Init except
 * in designer preview.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace Pelberia.Baseball.App.MultiGame;

public sealed partial class MultiPracticeReportTabsControl : ReportTabsControlBase
{
    internal global::Avalonia.Controls.ListBox sprayChartReportListBox;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        sprayChartReportListBox = this.FindControl<global::Avalonia.Controls.ListBox>("sprayChartReportListBox");
    }

    public MultiPracticeReportTabsControl()
    {
        InitializeComponent();
        // The designer preview returns before Init, so that setup runs only in the running app.
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            return;
        }
        Init(sprayChartReportListBox);
    }
}
