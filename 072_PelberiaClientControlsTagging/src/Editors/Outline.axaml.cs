/*
 * A user control that loads its markup on construction, then fetches the slider named
 * OpacitySlider from the loaded name scope into a field.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public class Outline : UserControl
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.1.0")]
        internal global::Avalonia.Controls.Slider OpacitySlider;

        public Outline()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With loadXaml false the markup isn't loaded but the lookup still runs; the field is null
        /// when no name scope or matching slider exists.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.1.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }

            OpacitySlider = this.FindNameScope()?.Find<global::Avalonia.Controls.Slider>("OpacitySlider");
        }
    }
}
