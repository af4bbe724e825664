using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
    /// <summary>
    /// The throwing report (App registers it for ThrowingReportViewModel): its overall view and
    /// one tab per ball-in-play outcome (safe, out, throwing error), as the other report views are.
    /// </summary>
    public partial class ThrowingReportView : ReportViewControl<ThrowingReportViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public ThrowingReportView()
        {
            InitializeComponent();
        }
    }
}
