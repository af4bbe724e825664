/*
 * A user control whose constructor fills itself from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatsForBullpenControl : UserControl
{
    /// <summary>
    /// Builds this instance's content from the controls declared in its XAML.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AtBatsForBullpenControl()
    {
        this.InitializeComponent();
    }
}
