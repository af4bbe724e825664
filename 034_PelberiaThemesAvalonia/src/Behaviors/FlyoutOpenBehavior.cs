/*
 * Opens the associated Button's flyout each time the bound notifier observable signals. Switch
 * keeps only the most recently assigned notifier subscribed. OnIsFlyoutOpen does nothing when
 * there is no flyout or it is already open.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class FlyoutOpenBehavior : Behavior<Button>
{
    private CompositeDisposable _subscriptions = [];

    public static readonly StyledProperty<IObservable<Unit>?> FlyoutOpenNotifierProperty = AvaloniaProperty.Register<FlyoutOpenBehavior, IObservable<Unit>?>(
        nameof(FlyoutOpenNotifier));

    public IObservable<Unit>? FlyoutOpenNotifier
    {
        private get => GetValue(FlyoutOpenNotifierProperty);
        set => SetValue(FlyoutOpenNotifierProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        this
            .WhenAnyValue(x => x.FlyoutOpenNotifier)
            .Where(x => x != null)
            .Switch()
            .Subscribe(_ =>
            {
                OnIsFlyoutOpen();
            })
            .DisposeWith(_subscriptions);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        _subscriptions?.Dispose();
        // A fresh container is needed because a disposed CompositeDisposable disposes anything
        // added to it straight away, which would end the subscription on reattach.
        _subscriptions = [];
    }

    private void OnIsFlyoutOpen()
    {
        var flyout = AssociatedObject?.Flyout;
        if (flyout == null) return;
        if (flyout.IsOpen) return;
        flyout.ShowAt(AssociatedObject);
    }
}
