/*
 * Baserunning report view that loads its XAML markup at construction; unlike the other two views
 * shown, it is not sealed.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
    public partial class BaserunningReportView : ReportViewControl<BaserunningReportViewModel>
    {
        /// <summary>
        /// Avalonia's loader applies the matching XAML to this instance.
        /// </summary>
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public BaserunningReportView()
        {
            InitializeComponent();
        }
    }
}
