/*
 * Avalonia user control that loads its XAML layout when constructed and implements
 * IViewOfMenuItemWithCustomView.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Panels;

public partial class AddClipTagsGroupContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
{
    /// <summary>
    /// Builds this control's content from its paired XAML file; without this call the view shows
    /// nothing.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AddClipTagsGroupContextMenuItemView()
    {
        InitializeComponent();
    }
}
