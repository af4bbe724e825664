using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Panels;

/// <summary>
/// The Rename item of a tagging canvas shape's menu: the shape's text, typed in place; Enter closes
/// the menu, Escape puts back the text the shape had when the menu opened.
/// </summary>
public partial class TaggingCanvasRenameShapeContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public TaggingCanvasRenameShapeContextMenuItemView()
    {
        InitializeComponent();
    }
}
