/*
 * Code-behind for a title bar user control whose constructor only loads its XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App
{
    public partial class TitleBar : UserControl
    {
        public TitleBar()
            : base()
        {
            InitializeComponent();
        }

        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    }
}
