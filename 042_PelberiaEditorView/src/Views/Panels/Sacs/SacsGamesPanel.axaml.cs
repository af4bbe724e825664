/*
 * Avalonia user control that loads its XAML markup when constructed and passes on the panel
 * descriptor supplied by its view model.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.View.Views.Panels.Sacs;

public partial class SacsGamesPanel : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SacsGamesPanel ()
    {
        InitializeComponent();
    }

    public PanelDescriptor GetDescriptor ()
    {
        // DataContext must already be a SacsGamesPanelViewModel. Any other type makes the cast
        // throw, and a null DataContext fails on the call.
        return ((SacsGamesPanelViewModel)DataContext).GetDescriptor();
    }
}
