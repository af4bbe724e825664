using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.App.DataPanel.Fielding;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Resources.Core;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Layout;

namespace Pelberia.Baseball.App.DataPanel
{
	public class FieldingReportView : ReportViewControl<FieldingReportViewModel>
	{
		public FieldingReportView()
		{
			InitializeComponent();
		}

		[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
		[ExcludeFromCodeCoverage]
		public void InitializeComponent(bool loadXaml = true)
		{
			if (loadXaml)
			{
				AvaloniaXamlLoader.Load(this);
			}
		}
	}
}
