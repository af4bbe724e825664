using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.App.DataPanel.Hitting;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Resources.Core;
using Avalonia.Layout;

namespace Pelberia.Baseball.App.DataPanel
{
	public class HittingApproachReportView : ReportViewControl<HittingApproachReportViewModel>
	{
		public HittingApproachReportView()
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
