/*
 * Code-behind for a user control with no logic of its own: the constructor only calls
 * InitializeComponent, which loads the control's XAML markup into this instance.
 */
#pragma warning disable CS0105
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.App.Game.QuickSelect;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
#pragma warning restore CS0105
namespace Pelberia.Baseball.App.Practice.QuickSelect
{
    public class QuickSelectForPracticeControl : UserControl
    {
        public QuickSelectForPracticeControl()
        {
            InitializeComponent();
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
