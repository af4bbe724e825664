/*
 * Defines an Avalonia user control with no state or logic of its own; its constructor builds the
 * content by loading the XAML markup paired with this class.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.MultiGame
{
    public partial class SaveReportDialog : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public SaveReportDialog()
        {
            InitializeComponent();
        }
    }
}
