using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
    public sealed partial class BallInPlayReportView : ReportViewControl<BallInPlayReportViewModel>
    {
        public BallInPlayReportView()
        {
            // Builds the overall, safe and out tabs declared in the XAML.
            InitializeComponent();
        }
    }
}
