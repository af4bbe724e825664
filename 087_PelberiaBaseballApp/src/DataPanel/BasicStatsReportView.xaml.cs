using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
    public sealed partial class BasicStatsReportView : ReportViewControl<BasicStatsReportViewModel>
    {
        public BasicStatsReportView()
        {
            // Builds the scrollable grid of six statistic panels declared in the XAML.
            InitializeComponent();
        }
    }
}
