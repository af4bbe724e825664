using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PlayerSeasonsFilterView : NavigationViewBase<PlayerSeasonsFilterViewModel>
    {
        public PlayerSeasonsFilterView()
        {
            // Must come first; it assigns IncludeInProgressCheckBox.
            InitializeComponent();
            // Hidden, yet still bound two-way to Context.Filter.DisplayMode; users just can't
            // toggle it here.
            IncludeInProgressCheckBox.IsVisible = false;
        }

        private CheckBox IncludeInProgressCheckBox;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            IncludeInProgressCheckBox = this.FindControl<CheckBox>("IncludeInProgressCheckBox");
        }
    }
}
