/*
 * Turns pressing and releasing a button into press-and-hold playback-rate input. On attach, the
 * behavior resolves the hold-interaction service from the dependency container and hooks the
 * button's pointer press and release. Each press is forwarded as a down and each release as an up,
 * for the forward or rewind action chosen by IsForward. Both handlers are removed on detach.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.View.Behaviors;

public sealed class PlaybackRateHoldButtonBehavior : Behavior<Button>
{
    private IPressAndHoldHotKeyInteraction? _holdInteraction;

    /// <summary>
    /// This is read again on each press and release, so changing it between them sends the up to a
    /// different action than the down.
    /// </summary>
    public bool IsForward { get; set; }

    private ActionKeys Trigger => IsForward ? ActionKeys.PlaybackRateForward : ActionKeys.PlaybackRateRewind;

    protected override void OnAttached()
    {
        base.OnAttached();
        _holdInteraction = DependencyResolver
            .Get<IDependencyInjectionContainer>()
            .GetService<IPressAndHoldHotKeyInteraction>();
        // With tunnel routing, these handlers run as the event travels down to the button, ahead
        // of the button's own pointer handling.
        AssociatedObject?.AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Tunnel);
        AssociatedObject?.AddHandler(InputElement.PointerReleasedEvent, OnPointerReleased, RoutingStrategies.Tunnel);
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.RemoveHandler(InputElement.PointerPressedEvent, OnPointerPressed);
            AssociatedObject.RemoveHandler(InputElement.PointerReleasedEvent, OnPointerReleased);
        }
        base.OnDetaching();
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // If the service did not resolve, presses and releases are ignored instead of throwing.
        if (Trigger == ActionKeys.None || _holdInteraction == null) 
            return;
        _holdInteraction.PointerOrKeyDown(Trigger);
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (Trigger == ActionKeys.None || _holdInteraction == null)
            return;
        _holdInteraction.PointerOrKeyUp(Trigger);
    }
}
