using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources;
using ThrowingReportViewModel = Pelberia.Baseball.Core.ViewModels.DataPanel.ThrowingReportViewModel;

namespace Pelberia.Baseball.App.DataPanel.Throwing
{
	public sealed class ThrowingOverallView : ReportViewControl<ThrowingReportViewModel>
	{
		[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
		internal Pelberia.Controls.DataGrid dataGridThrowingOverall;

		public ThrowingOverallView()
		{
			InitializeComponent(true);
			var dgcBorderThickness = new Thickness(0, 0, 1, 0);
			foreach (var col in dataGridThrowingOverall.Columns.Skip(dataGridThrowingOverall.FrozenColumnCount))
			{
				var bindingPath = col.Binding.GetBindingPath().Split('.').ToArray();
				col.CellCommandBinding = new Binding("VideoCommand");
				col.CellCommandParameterBinding = Enum.Parse(typeof(ThrowingReportColumn), $"{bindingPath[1]}{bindingPath[2]}");
				col.CellBorderThickness = dgcBorderThickness;
			}
		}

		[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
		[ExcludeFromCodeCoverage]
		public void InitializeComponent(bool loadXaml = true)
		{
			if (loadXaml)
				AvaloniaXamlLoader.Load(this);
			var nameScope = this.FindNameScope();
			dataGridThrowingOverall = nameScope?.Find<Pelberia.Controls.DataGrid>("dataGridThrowingOverall");
		}
	}
}
