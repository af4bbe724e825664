using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatsForBullpenControl : UserControl
{
    public AtBatsForBullpenControl()
    {
        // Loads the XAML layout; its reflection bindings resolve against DataContext.
        this.InitializeComponent();
    }
}
