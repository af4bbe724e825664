/*
 * A navigation view over a ResetStateViewModel that only loads its XAML layout in the constructor.
 */
namespace TelvaRia.App.Views.AppState
{
    using Avalonia.Markup.Xaml;
    using TelvaRia.Core.ViewModels.AppState;
    using Pelberia.Views;

    public class ResetStateView : NavigationViewBase<ResetStateViewModel>
    {
        public ResetStateView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
