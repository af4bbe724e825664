/*
 * Avalonia dialog that loads its XAML markup and binds two named check boxes, with an optional
 * view model passed to the base dialog.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs.ContentManagement;

public class EnterUserTagNameDialog : DialogBase
{
	internal CheckBox CategoryCheckBox;

	internal CheckBox NameCheckBox;

	[ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}
		CategoryCheckBox = this.FindNameScope()?.Find<CheckBox>("CategoryCheckBox");
		NameCheckBox = this.FindNameScope()?.Find<CheckBox>("NameCheckBox");
	}

	public EnterUserTagNameDialog()
	{
		InitializeComponent();
	}

	public EnterUserTagNameDialog(EnterUserTagNameDialogViewModel viewModel)
		: base(viewModel)
	{
		InitializeComponent();
	}
}
