/*
 * Shows the overlay only while the DataFiltersSelectionViewModel in DataContext has a
 * SelectedFilter, and dismisses it on a pointer press. Visibility is recomputed when the
 * DataContext changes, when the control is attached, and when SelectedFilter changes. A ReactiveUI
 * subscription is rebuilt for each view model and dropped on detach. Pressing OverlayRoot sets
 * SelectedFilter to null, and the subscription turns that into hiding the control.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters;
using ReactiveUI;

namespace TelvaRia.App.Views.Filters
{

    public class DataFilterOverlay : UserControl
    {
        private IDisposable _filterSubscription;

        public DataFilterOverlay()
        {
            InitializeComponent();

            // Hidden until a view model with a selected filter arrives.
            IsVisible = false;

            var overlayRoot = this.FindControl<Control>("OverlayRoot");
            overlayRoot.PointerPressed += OnPointerPressed;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Hard cast, so DataContext must be a DataFiltersSelectionViewModel or null.
        /// </summary>
        private DataFiltersSelectionViewModel ViewModel => (DataFiltersSelectionViewModel)DataContext;

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            SetupSubscription();
            UpdateVisibility();
        }

        protected override void OnAttachedToLogicalTree(Avalonia.LogicalTree.LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);
            SetupSubscription();
            UpdateVisibility();
        }

        protected override void OnDetachedFromLogicalTree(Avalonia.LogicalTree.LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
            _filterSubscription?.Dispose();
        }

        private void OnSelectedFilterChanged()
        {
            UpdateVisibility();
        }

        private void OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            CloseFilter();
        }

        private void CloseFilter()
        {
            ViewModel.SelectedFilter = null;
        }

        private void UpdateVisibility()
        {
            IsVisible = ViewModel?.SelectedFilter != null;
        }

        private void SetupSubscription()
        {
            // Drop the old subscription first so repeated calls from DataContext change and attach
            // never stack handlers.
            _filterSubscription?.Dispose();

            if (ViewModel == null)
            {
                return;
            }

            _filterSubscription = ViewModel.WhenAnyValue(vm => vm.SelectedFilter)
                .Subscribe(vm => OnSelectedFilterChanged());
        }
    }
}
