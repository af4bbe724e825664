using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    /// <summary>
    /// The fill colour editor of the tagging properties' Style tab (the Fill button's flyout): a
    /// palette over the selected shapes' fill, which sets it through the canvas' fill colour command.
    /// </summary>
    public class Color : UserControl
    {
        public Color()
        {
            InitializeComponent();
        }

        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    }
}
