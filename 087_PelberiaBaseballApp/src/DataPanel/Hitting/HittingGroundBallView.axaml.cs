using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Hitting
{
    public sealed class HittingGroundBallView : ReportViewControl<HittingApproachReportLineViewModel>
    {
        #region Avalonia Generated Code
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        internal Pelberia.Controls.DataGrid dataGridHittingGroundBall;

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            var nameScope = this.FindNameScope();
            dataGridHittingGroundBall = nameScope?.Find<Pelberia.Controls.DataGrid>("dataGridHittingGroundBall")!;
        }
        #endregion Avalonia Generated Code

        public HittingGroundBallView()
        {
            InitializeComponent();
            var name = new Thickness(0, 0, 1, 0);
            foreach (var column in dataGridHittingGroundBall.Columns.Skip(dataGridHittingGroundBall.FrozenColumnCount))
            {
                var group = column.Binding.GetBindingPath().Split('.').ToArray();
                column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
                column.CellCommandParameterBinding = Enum.Parse<HittingApproachReportColumn>(group[1] + group[2]);
                column.CellBorderThickness = name;
            }
        }
    }
}
