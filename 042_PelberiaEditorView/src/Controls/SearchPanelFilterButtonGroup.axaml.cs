/*
 * Tracks whether a filter flyout or a manage flyout is open, and sets a style class on the group
 * border while either one is. It re-raises the filter flyout's opening and closing and the manage
 * flyout's opening. Each handler updates its flag and the class before raising its event, so
 * listeners see the border already restyled.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
    public partial class SearchPanelFilterButtonGroup : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
        private ImageButton ManageFilterButton => this.FindControl<ImageButton>("ManageFilterButton")!;
        private Border GroupHost => this.FindControl<Border>("GroupHost")!;

        /// <summary>
        /// One flag per flyout, so closing one while the other is still open keeps the class set.
        /// </summary>
        private bool _isFilterFlyoutOpen;
        private bool _isManageFlyoutOpen;
        /// <summary>
        /// Set only while the manage flyout is open; when it is null, CloseManageFlyout does
        /// nothing.
        /// </summary>
        private FlyoutBase? _manageFlyout;

        public event EventHandler? FilterFlyoutOpening;
        public event EventHandler? FilterFlyoutClosed;
        public event EventHandler? ManageFlyoutOpening;

        public SearchPanelFilterButtonGroup()
        {
            InitializeComponent();
        }

        private void FilterFlyout_OnOpening(object? sender, EventArgs e)
        {
            _isFilterFlyoutOpen = true;
            UpdateGroupFlyoutOpenState();
            FilterFlyoutOpening?.Invoke(sender, e);
        }

        private void FilterFlyout_OnClosed(object? sender, EventArgs e)
        {
            _isFilterFlyoutOpen = false;
            UpdateGroupFlyoutOpenState();
            FilterFlyoutClosed?.Invoke(sender, e);
        }

        private void ManageFlyout_OnOpening(object? sender, EventArgs e)
        {
            _isManageFlyoutOpen = true;
            _manageFlyout = ManageFilterButton.Flyout;
            UpdateGroupFlyoutOpenState();
            ManageFlyoutOpening?.Invoke(sender, e);
        }

        private void ManageFlyout_OnClosed(object? sender, EventArgs e)
        {
            _isManageFlyoutOpen = false;
            _manageFlyout = null;
            UpdateGroupFlyoutOpenState();
        }

        public void CloseManageFlyout()
        {
            _manageFlyout?.Hide();
        }

        private void UpdateGroupFlyoutOpenState()
        {
            // Set adds the class for true and removes it for false. For example, with the filter
            // flyout closed and the manage flyout open, false || true gives true, so the class
            // stays.
            GroupHost.Classes.Set("popupIsOpen", _isFilterFlyoutOpen || _isManageFlyoutOpen);
        }
    }
}
