/*
 * Hosts a zone spray chart whose chart type follows Model.VisualSettings.ChartType on the data
 * context; the XAML is loaded first so the chart can be placed inside it.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.MultiGame;

public sealed partial class MultiPracticeVisualizationView : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MultiPracticeVisualizationView()
    {
        this.InitializeComponent();

        (Content as ContentControl).Content = CreateTemplate();
    }

    private Control CreateTemplate()
    {
        var binding = new Avalonia.Data.Binding("Model.VisualSettings.ChartType");
        var view = new MPZoneSprayView();
        view.Bind(ZoneSprayViewBase.ChartTypeProperty, binding);
        return view;
    }
}
