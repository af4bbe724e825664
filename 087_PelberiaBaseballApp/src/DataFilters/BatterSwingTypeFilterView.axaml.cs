using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{    
    public sealed class BatterSwingTypeFilterView : NavigationViewBase<BatterSwingTypeDataFilterViewModel>
    {
        public BatterSwingTypeFilterView()
        {
            InitializeComponent();
        }

        public static IValueConverter BatterSwingTypeName { get; } = new FuncValueConverter<SwingType, string>(x => x.LocalizeByTemplate());
        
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
