/*
 * User control whose content comes entirely from its XAML, which AvaloniaXamlLoader loads when the
 * control is constructed.
 */
namespace Pelberia.VideoExpress.App.Controls
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Media.Imaging;
    using Avalonia.Platform;
    using Avalonia.Markup.Xaml;

    public class PelberiaLogoControl : UserControl
    {
        public PelberiaLogoControl()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
