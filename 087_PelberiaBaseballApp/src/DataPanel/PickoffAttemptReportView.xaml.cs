/*
 * Code-behind for the pickoff attempt report view; its constructor loads the markup through
 * AvaloniaXamlLoader, which builds the control tree before use.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Layout;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Core.ViewModels.DataPanel;

namespace Pelberia.Baseball.App.DataPanel
{
	public sealed partial class PickoffAttemptReportView : ReportViewControl<PickoffAttemptReportViewModel>
	{
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}

		public PickoffAttemptReportView()
		{
			InitializeComponent();
		}
	}
}
