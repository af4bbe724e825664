/*
 * Avalonia user control whose content is built from its matching XAML markup when constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class TagDefinitionsList : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public TagDefinitionsList()
        {
            // Without this load, none of the markup-defined content is created.
            InitializeComponent();
        }
    }
}
