using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs.ContentManagement;

public class CreateEditWithSelectionDialog : DialogBase
{
	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.22.0")]
	internal Pelberia.Themes.Avalonia.Controls.GridView FilesGridView;

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.22.0")]
	internal global::Avalonia.Controls.TextBox EditName;

	public CreateEditWithSelectionDialog()
	{
		InitializeComponent();
	}

	public CreateEditWithSelectionDialog(CreateEditWithSelectionDialogViewModel viewModel)
		: base(viewModel)
	{
		InitializeComponent();
	}

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.22.0")]
	[ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
			AvaloniaXamlLoader.Load(this);
		var nameScope = this.FindNameScope();
		FilesGridView = nameScope?.Find<Pelberia.Themes.Avalonia.Controls.GridView>("FilesGridView");
		EditName = nameScope?.Find<global::Avalonia.Controls.TextBox>("EditName");
	}
}
