/*
 * Avalonia user control whose constructor loads its content from the paired XAML markup.
 */
using Avalonia.Markup.Xaml;
namespace Pelberia.Baseball.App.Practice
{
    using Avalonia.Controls;

    public partial class BullpenView : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public BullpenView()
        {
            // Child controls defined in markup exist only after this call.
            InitializeComponent();
        }
    }
}
