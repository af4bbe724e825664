/*
 * Plain user control whose constructor only loads its XAML markup through AvaloniaXamlLoader.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Filters
{
    public class DataFiltersSelectionView : UserControl
    {
        public DataFiltersSelectionView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
