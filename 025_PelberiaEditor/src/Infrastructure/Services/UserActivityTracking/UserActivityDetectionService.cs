/*
 * Tracks whether the user is active. Key presses, pointer presses and pointer moves on any
 * top-level window set IsUserActive to true and restart a 300-second timer; when the timer fires,
 * IsUserActive becomes false and the timer stops. Changes are raised through ReactiveUI.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Services.UserActivityTracking;

public class UserActivityDetectionService : ReactiveServiceBase, IUserActivityDetectionService
{
    private const int InactivityThresholdInSeconds = 300;
     
    private readonly IUniversalTimer _activityTimer;
    private bool _isUserActive = false;

    public bool IsUserActive
    {
        get => _isUserActive;
        private set => this.RaiseAndSetIfChanged(ref _isUserActive, value);
    }

    public UserActivityDetectionService(IDependencyInjectionContainer container)
    {
        _activityTimer = container.GetService<IUniversalTimer>();
        // The timer is used as a one-shot timeout, not as a repeating sample.
        _activityTimer.Interval = TimeSpan.FromSeconds(InactivityThresholdInSeconds);
        _activityTimer.Tick += (_, _) => UserInactivityTimeout();
        Disposables.Add((IDisposable)_activityTimer);
        
        // The last argument also counts events that other handlers already marked handled; class
        // handlers are added for the type, so every new instance adds another set.
        InputElement.KeyDownEvent.AddClassHandler<TopLevel>((_, _) => UserActivityDetected(), RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        InputElement.PointerPressedEvent.AddClassHandler<TopLevel>((_, _) => UserActivityDetected(), RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        InputElement.PointerMovedEvent.AddClassHandler<TopLevel>((_, _) => UserActivityDetected(), RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
            
        IsUserActive = true;
        _activityTimer.Start(false);
    }

    /// <summary>
    /// Stopping and then starting the timer resets the countdown, so the timeout is measured from
    /// the latest input.
    /// </summary>
    internal void UserActivityDetected()
    {
        IsUserActive = true;
        _activityTimer.Stop();
        _activityTimer.Start(false);
    }

    internal void UserInactivityTimeout()
    {
        IsUserActive = false;
        _activityTimer.Stop();
    }
}
