/*
 * A user control whose constructor builds its visual content by loading its paired XAML markup
 * through Avalonia's loader.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class Position : UserControl
{
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public Position()
    {
        InitializeComponent();
    }
}
}
