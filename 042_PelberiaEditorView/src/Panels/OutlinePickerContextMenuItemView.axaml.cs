/*
 * User control for an outline picker context menu item, with its layout defined in XAML.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Panels
{
    public partial class OutlinePickerContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public OutlinePickerContextMenuItemView()
        {
            // Loads the XAML into this instance, so child controls exist only after this call.
            InitializeComponent();
        }
    }
}
