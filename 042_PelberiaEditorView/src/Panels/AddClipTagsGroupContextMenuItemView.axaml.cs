using Avalonia.Controls;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Panels;

public partial class AddClipTagsGroupContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
{
    /// <summary>
    /// Pop-up body for tagging clip groups; layout and bindings live in the XAML.
    /// </summary>
    public AddClipTagsGroupContextMenuItemView()
    {
        InitializeComponent();
    }
}
