/*
 * Defines a user control whose constructor loads its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Game.QuickSelect;

public class ViewByInningControl : UserControl
{
    public ViewByInningControl()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading, leaving the control without its markup content.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
