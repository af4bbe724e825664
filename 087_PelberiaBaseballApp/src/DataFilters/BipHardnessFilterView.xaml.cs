using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataFilters
{
    /// <summary>
    /// BIP hardness filter view.
    /// </summary>
    public sealed partial class BipHardnessFilterView : NavigationViewBase<BipHardnessDataFilterViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BipHardnessFilterView"/> class.
        /// </summary>
        public BipHardnessFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Converter that builds the display name of a BIP hardness facet.
        /// </summary>
        public static IValueConverter BipHardnessName { get; } = new FuncValueConverter<object, string>(
            o => string.IsNullOrEmpty(o?.ToString()) ? DataFilter.BipHardness : DataFilter.BipHardness + ": " + o);

        /// <summary>
        ///     Initializes generated portions of Xaml.
        /// </summary>
        /// <param name="loadXaml">Specifies whether to load Xaml.</param>
        [ExcludeFromCodeCoverage]
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
