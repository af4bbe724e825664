using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Panels
{
    public partial class ColorPickerContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        /// <summary>
        /// Menu item whose colour choices bind to the ColorPickerContextMenuItemViewModel set as its
        /// data context; a colour picked runs the item's command with it.
        /// </summary>
        public ColorPickerContextMenuItemView()
        {
            InitializeComponent();
        }
    }
}
