using CoreControls = global::Avalonia.Controls;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Components
{
    public class TaggingCanvasPropertiesView : CoreControls.UserControl
    {
        public TaggingCanvasPropertiesView()
        {
            InitializeComponent();
        }
        [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.22.0")]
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
