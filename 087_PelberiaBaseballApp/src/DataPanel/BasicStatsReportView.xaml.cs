/*
 * Basic-stats report view that its constructor builds from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
    public sealed partial class BasicStatsReportView : ReportViewControl<BasicStatsReportViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public BasicStatsReportView()
        {
            // Without this call the view would show none of its markup-defined content.
            InitializeComponent();
        }
    }
}
