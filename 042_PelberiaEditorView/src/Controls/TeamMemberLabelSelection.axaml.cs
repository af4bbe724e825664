/*
 * Keeps a hosting popup's open state tied to the view model's IsOpen flag while this control is
 * shown. On load, a TeamMemberLabelSelectionViewModel data context has IsOpen set true, and a
 * Popup grandparent gets its IsOpen bound to that flag's changes, so clearing the flag closes the
 * popup. On detach, the binding is dropped and the remembered view model's flag is reset.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;

namespace Pelberia.Editor.View.Controls;

public partial class TeamMemberLabelSelection : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    private TeamMemberLabelSelectionViewModel? _originalViewModel;
    private IDisposable? _lastBinding;

    public TeamMemberLabelSelection()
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
        if (DataContext is TeamMemberLabelSelectionViewModel viewModel)
        {
            _originalViewModel = viewModel;
            viewModel.IsOpen = true;
            
            if(Parent?.Parent is Popup popup)
            {
                // Clicks on the dismiss overlay are not passed through to controls beneath the
                // popup.
                popup.OverlayDismissEventPassThrough = false;
                
                // Disposes any earlier binding so a repeated load leaves one subscription on the
                // popup.
                _lastBinding?.Dispose();
                _lastBinding = popup.Bind(Popup.IsOpenProperty, viewModel.WhenAnyValue(x => x.IsOpen ));
            }
        }
    }
    
    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);
        // Disposed before IsOpen is cleared, so the reset below no longer drives the popup.
        _lastBinding?.Dispose();
        _lastBinding = null;
        
        if (_originalViewModel != null)
        {
            _originalViewModel.IsOpen = false;
            _originalViewModel = null;
        }
    }
}
