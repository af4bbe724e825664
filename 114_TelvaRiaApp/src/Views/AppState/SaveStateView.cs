/*
 * Loads the save-state layout and, once a SaveStateViewModel becomes the data context, waits for
 * its IsBusy to be false and then moves focus to the TxtName box a single time. One field holds
 * the pending subscription. It is disposed either after it fires or when the view leaves the
 * logical tree.
 */
namespace TelvaRia.App.Views.AppState
{
    using System;
    using System.Reactive.Linq;
    using Avalonia.Controls;
    using Avalonia.LogicalTree;
    using Avalonia.Markup.Xaml;
    using ReactiveUI;
    using TelvaRia.Controls.Extensions;
    using TelvaRia.Core.ViewModels.AppState;
    using Pelberia.Views;

    public class SaveStateView : NavigationViewBase<SaveStateViewModel>
    {
        private IDisposable _focusSubscription;

        public SaveStateView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            // The null check keeps a single pending subscription even if the data context changes
            // again before it fires.
            if (_focusSubscription == null && DataContext is SaveStateViewModel viewModel)
            {
                _focusSubscription = SetupFocusOnStopProgress(viewModel);
            }
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
            _focusSubscription?.Dispose();
        }

        private IDisposable SetupFocusOnStopProgress(SaveStateViewModel viewModel)
        {
            // WhenAnyValue emits the current IsBusy on subscribe, so an already idle model focuses
            // at once; Take(1) stops after the first false.
            return viewModel
                .WhenAnyValue(vm => vm.IsBusy)
                .Where(v => !v)
                .Take(1)
                .Subscribe(_ =>
                {
                    var txtName = this.FindControl<TextBox>("TxtName");

                    this.FocusSafe();
                    txtName.FocusSafe();

                    // Clearing the field lets a later data context change set up a fresh
                    // subscription.
                    _focusSubscription?.Dispose();
                    _focusSubscription = null;
                });
        }
    }
}
