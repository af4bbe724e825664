using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Editor.View.Dialogs
{
    public class CustomDrawingReportOptionsView : UserControl
    {
        public CustomDrawingReportOptionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        /// <param name="loadXaml">if set to <c>true</c> [load xaml].</param>
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.22.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml) AvaloniaXamlLoader.Load(this);
        }
    }
}
