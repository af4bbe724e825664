/*
 * A navigation view over a LoadStateViewModel that only loads its XAML layout in the constructor.
 */
namespace TelvaRia.App.Views.AppState
{
    using Avalonia.Markup.Xaml;
    using TelvaRia.Core.ViewModels.AppState;
    using Pelberia.Views;

    public class LoadStateView : NavigationViewBase<LoadStateViewModel>
    {
        public LoadStateView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
