using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Views;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel;

public sealed partial class DataPanelView : NavigationViewBase<DataPanelViewModel>
{
    public DataPanelView()
    {
        InitializeComponent();
    }

    public static IValueConverter ReportTypeNameConverter { get; } = new FuncValueConverter<DataPanelReports, string?>(input => input.GetReportName());

    public static IMultiValueConverter IsExpandButtonVisibleConverter { get; } = new FuncMultiValueConverter<bool, bool>(values =>
    {
        var valuesBool = values.ToArray();
        // Values are IsDataFilterExpanded then IsEmpty. The button shows when the filter is
        // collapsed or the content is empty.
        return !valuesBool[0] || valuesBool[1];
    });

    public static IMultiValueConverter ReportsDropDownWidthStackPanelConverter { get; } = new FuncMultiValueConverter<object?, Orientation>(
        values =>
        {
            var valuesArray = values.ToArray();
            // Any missing or mistyped input returns default, which is Orientation.Horizontal.
            // Inputs must come in the MultiBinding order: grid width, title, legend, picker width,
            // picker margin.
            if (valuesArray[0] is not double grid || valuesArray[1] is not Control title || valuesArray[2] is not Control legend || 
        valuesArray[3] is not double dataReportDropDown || valuesArray[4] is not Thickness dataReportDropDownMargin)
                return default;
            // Stays horizontal only while the grid is strictly wider than the row. Example: title
            // 210 + legend 150 + picker 5+180+5 = 550, so a 600 grid gives Horizontal and 550
            // gives Vertical.
            return grid > WidthWithMarginControlSum(title)
                          + WidthWithMarginControlSum(legend)
                          + dataReportDropDownMargin.Left + dataReportDropDown + dataReportDropDownMargin.Right
                ? Orientation.Horizontal
                : Orientation.Vertical;
        });

    private static double WidthWithMarginControlSum(Control control)
    {
        return control.Margin.Left + control.Bounds.Width + control.Margin.Right;
    }


    public static IValueConverter ReportsVertOrientationMarginStackPanelConverter { get; } = new FuncValueConverter<Orientation, Thickness>(value =>
    {
        return value == Orientation.Vertical
            ? new Thickness(0, 0, 5, 5)
            : new Thickness();
    });
}
