/*
 * Shows an info bubble and ties its visibility to an InfoBubbleViewModel's IsOpen flag. When
 * loaded, it marks the view model open and, if its grandparent is a Popup, binds that popup's
 * IsOpen one way to the view model's value. When detached, it drops that binding and marks the
 * view model closed.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Editor.ViewModel.Dialogs.Info;

namespace Pelberia.Editor.View.Views.Dialogs.Info
{
    public partial class InfoBubble : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public static readonly StyledProperty<BubblePlacementMode> BubblePlacementModeProperty = AvaloniaProperty.Register<InfoBubble, BubblePlacementMode>(nameof(BubblePlacementMode), BubblePlacementMode.Top);

        public BubblePlacementMode BubblePlacementMode
        {
            get => GetValue(BubblePlacementModeProperty);
            set => SetValue(BubblePlacementModeProperty, value);
        }

        /// <summary>
        /// Subscription that pushes the view model's IsOpen into the host popup; it is replaced on
        /// each load and cleared on detach.
        /// </summary>
        private IDisposable _lastBinding;

        // Constructor
        public InfoBubble()
        {
            InitializeComponent();
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);
            TryBindIsOpen();
        }

        private void TryBindIsOpen()
        {
            if (DataContext is InfoBubbleViewModel vm)
            {
                // Set before binding, so the first value the popup receives is true and it opens.
                vm.IsOpen = true;

                // Only a Popup exactly two levels up is bound; otherwise IsOpen is still set, but
                // no popup follows it.
                if (Parent?.Parent is Popup p)
                {
                    p.OverlayDismissEventPassThrough = false;

                    // IMPORTANT: avoid stacking bindings if OnLoaded can fire again
                    _lastBinding?.Dispose();
                    _lastBinding = p.Bind(Popup.IsOpenProperty, vm.WhenAnyValue(x => x.IsOpen), BindingPriority.LocalValue);
                }
            }
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);

            // Disposing first means the false written below no longer reaches the popup.
            _lastBinding?.Dispose();
            _lastBinding = null;

            if (DataContext is InfoBubbleViewModel vm)
            {
                vm.IsOpen = false;
            }
        }
    }
}
