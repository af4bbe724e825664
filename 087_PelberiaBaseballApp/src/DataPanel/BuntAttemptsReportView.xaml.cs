/*
 * Avalonia report view whose constructor loads its XAML markup, typed to the bunt-attempts view
 * model.
 */
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.DataPanel
{
    public partial class BuntAttemptsReportView : ReportViewControl<BuntAttemptsReportViewModel>
    {
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public BuntAttemptsReportView()
        {
            // Builds this control's content from its markup.
            InitializeComponent();
        }
    }
}
