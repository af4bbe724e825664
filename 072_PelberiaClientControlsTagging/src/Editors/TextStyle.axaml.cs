using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class TextStyle : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        /// <summary>
        /// Sets no DataContext; the bindings need one inherited or assigned, exposing TextProperties,
        /// TextColorProperties and the text commands (the tagging canvas view model).
        /// </summary>
        public TextStyle()
        {
            InitializeComponent();
        }
    }
}
