/*
 * Avalonia user control with no logic of its own: its layout comes from the paired XAML, loaded
 * during construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Client.Controls.Avalonia.Converters;

namespace Pelberia.Editor.View.Views.Panels.Messages
{
    public class ComposeNewMessageControl : UserControl
    {
        public ComposeNewMessageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the paired XAML into this instance, so child controls exist only after the
        /// constructor has called this.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
