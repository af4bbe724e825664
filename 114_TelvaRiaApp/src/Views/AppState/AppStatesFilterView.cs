/*
 * A navigation view bound to a LoadStateViewModel whose constructor only loads its XAML layout,
 * with no further code-behind behaviour.
 */
namespace TelvaRia.App.Views.AppState
{
    using Avalonia.Controls;
    using Avalonia.Markup.Xaml;
    using TelvaRia.Core.ViewModels.AppState;
    using Pelberia.Views;

    public class AppStatesFilterView : NavigationViewBase<LoadStateViewModel>
    {
        public AppStatesFilterView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
