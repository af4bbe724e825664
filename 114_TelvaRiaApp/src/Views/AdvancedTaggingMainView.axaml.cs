/*
 * Code-behind for a navigation view typed to AdvancedTaggingMainViewModel, whose constructor only
 * loads the matching XAML markup.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views
{
    public class AdvancedTaggingMainView : NavigationViewBase<AdvancedTaggingMainViewModel>
    {
        public AdvancedTaggingMainView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
