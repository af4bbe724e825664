/*
 * Ball-in-play report view whose constructor fills this control from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
    public sealed partial class BallInPlayReportView : ReportViewControl<BallInPlayReportViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public BallInPlayReportView()
        {
            // Runs first so the markup-defined content exists before construction finishes.
            InitializeComponent();
        }
    }
}
