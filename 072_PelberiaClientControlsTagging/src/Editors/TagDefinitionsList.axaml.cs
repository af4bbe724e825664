using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class TagDefinitionsList : UserControl
    {
        public TagDefinitionsList()
        {
            // Loads the XAML, where TagDataTemplateSelector picks each tag's item template.
            InitializeComponent();
        }
    }
}
