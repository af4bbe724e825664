/*
 * Hosts a report preview dialog. When the embedded preview control initializes, it looks up a
 * UserControl registered under the view model's preview type name and, if one exists, shows it as
 * the preview's custom options.
 */
using Avalonia.Markup.Xaml;
using System;
using Pelberia.Client.Reporting.Avalonia.Views;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class ReportPreviewDialog : DialogBase
{
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public ReportPreviewDialog()
	{
		InitializeComponent();
	}

	public ReportPreviewDialog(ReportPreviewDialogViewModel viewModel)
		: base(viewModel)
	{
		InitializeComponent();
	}

	private void PreviewUC_OnInitialized(object sender, EventArgs e)
	{
		// The cast throws if this handler is attached to anything other than a ReportPreview.
		var reportPreview = (ReportPreview)sender;
		// The lookup key is the simple runtime type name of Preview. Getting ViewModel.Preview
		// assumes the dialog was built with a ReportPreviewDialogViewModel.
		UserControl customView = DependencyResolver.Get<IDependencyInjectionContainer>().GetServiceOrDefault<UserControl>(((ReportPreviewDialogViewModel)(object)base.ViewModel).Preview.GetType().Name);
		// When nothing is registered, CustomOptions is left unchanged.
		if (customView != null)
		{
			reportPreview.CustomOptions = customView;
		}
	}
}
