using Avalonia.Controls;

namespace Pelberia.Client.Controls.Tagging.Editors;

public partial class Image : UserControl
{
    public Image()
    {
        // Loads the paired XAML layout; without it the panel stays empty.
        InitializeComponent();
    }
}
