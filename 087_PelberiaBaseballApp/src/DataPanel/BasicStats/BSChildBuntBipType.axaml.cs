using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.BasicStats;

	public sealed class BSChildBuntBipType : ReportViewControl<BasicStatsReportViewModel>
	{
		[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    	internal Pelberia.Controls.DataGrid dataGrid;

		public BSChildBuntBipType()
		{
			InitializeComponent();
			var thickness = new Thickness(0, 0, 1, 0);
			foreach(var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
			{
				var path = column.Binding.GetBindingPath().Split('.').ToArray();
				column.CellCommandBinding = new Binding("VideoCommand");
				column.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), "BuntBipType" + path[2]);
				column.CellBorderThickness = thickness;
			}
		}
		
		[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
		[ExcludeFromCodeCoverage]
		public void InitializeComponent(bool loadXaml = true) {
			if (loadXaml)
				AvaloniaXamlLoader.Load(this);
			var nameScope = this.FindNameScope();
			dataGrid = nameScope?.Find<Pelberia.Controls.DataGrid>("dataGrid");
		}
	}
