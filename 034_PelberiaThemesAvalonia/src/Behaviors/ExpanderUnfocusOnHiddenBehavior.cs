/*
 * Moves keyboard focus out of an Expander whenever it is collapsed or hidden, so focus does not
 * stay inside content the user can no longer see. OnAttached combines IsVisible and IsExpanded
 * into one stream, keeps only the hidden or collapsed states, and runs ManageFocus on the main
 * thread scheduler. ManageFocus acts only when the currently focused control lies inside the
 * expander.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Serilog;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class ExpanderUnfocusOnHiddenBehavior : Behavior<Expander>
{
    private CompositeDisposable _subscriptions = [];
    
    public static readonly StyledProperty<Control?> TargetFocusControlProperty = AvaloniaProperty.Register<ExpanderUnfocusOnHiddenBehavior, Control?>(
        nameof(TargetFocusControl));

    public Control? TargetFocusControl
    {
        get => GetValue(TargetFocusControlProperty);
        set => SetValue(TargetFocusControlProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // Any earlier subscription is disposed first, so attaching twice does not run ManageFocus
        // twice. The null-conditional covers reattaching after OnDetaching has set the field to
        // null.
        _subscriptions?.Dispose();
        _subscriptions = new CompositeDisposable();

        // WhenAnyValue also emits the current values when it is subscribed, so an expander that
        // starts collapsed is handled at once.
        AssociatedObject
            .WhenAnyValue(
                o => o.IsVisible,
                o => o.IsExpanded,
                (visible, expanded) => new
                {
                    visible, 
                    expanded
                })
            .Where(o => !o.visible || !o.expanded)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                ManageFocus();
            })
            .DisposeWith(_subscriptions);
    }

    private void ManageFocus()
    {
        try
        {
            var focusManager = TopLevel.GetTopLevel(AssociatedObject)?.FocusManager;
            var focusedElement = focusManager?.GetFocusedElement();
            if (focusedElement is not Control focusedControl) return;
            if (!AssociatedObject.IsVisualAncestorOf(focusedControl)) return;
            // Without a target the focus is cleared, so it is not left on the hidden control.
            if (TargetFocusControl is null) focusManager!.ClearFocus();
            else TargetFocusControl.Focus();
        }
        catch (Exception e)
        {
            Log.Error(e, "Error while trying to focus control");
        }
    }
    
    protected override void OnDetaching()
    {
        _subscriptions.Dispose();
        _subscriptions = null;
        base.OnDetaching();
    }
}
