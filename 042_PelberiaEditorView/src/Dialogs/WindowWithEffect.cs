/*
 * Shows a dialog that dims and locks its owner while open. Before showing, it takes the active
 * window as owner, copies its Topmost flag, turns off hit testing on the owner and adds a
 * saturation-fade blur overlay to the owner's first Grid. While the effect is on, moving or
 * resizing the owner calls Recenter. The effect is undone when showing throws, when a close is not
 * cancelled, or when IsHidden becomes true; setting IsHidden back to false reapplies it and shows
 * the window again.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Themes.Avalonia.Effects;

namespace Pelberia.Editor.View.Dialogs;

public class WindowWithEffect : AbstractWindow
{
    private static readonly string OverlayBackgroundElement = "TempOverlayBackground";

    private CompositeDisposable? _subscriptions;
    private BlurBorder? _ownerOverlay;

    public static readonly StyledProperty<bool> IsHiddenProperty = AvaloniaProperty.Register<WindowWithEffect, bool>(
        nameof(IsHidden), inherits: false);

    public bool IsHidden
    {
        get => GetValue(IsHiddenProperty);
        set => SetValue(IsHiddenProperty, value);
    }

    public WindowWithEffect()
    {
        Topmost = false;

        // The observable also reports the current value on subscribe, but IsHiddenPropertyChanged
        // returns early until IsInitialized, so that first call does nothing.
        this.GetObservable(IsHiddenProperty).Subscribe(_ => IsHiddenPropertyChanged());
    }

    protected override void BeforeShowDialogWindow()
    {
        Owner = this.GetActiveWindow();
        if (Owner is not null && Owner.Topmost)
        {
            Topmost = true;
        }

        ApplyBackgroundEffect();
    }

    protected override void ShowDialogWindow()
    {
        try
        {
            // If showing throws, the owner would stay disabled and overlaid, so the effect is
            // undone before rethrowing.
            base.ShowDialogWindow();
        }
        catch (Exception)
        {
            RemoveBackgroundEffect();
            throw;
        }

        if (WindowStartupLocation == WindowStartupLocation.CenterOwner)
        {
            Recenter();
        }
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);

        // A cancelled close keeps the dialog open, so the owner must stay blocked.
        if (!e.Cancel)
        {
            RemoveBackgroundEffect();
        }
    }

    private void IsHiddenPropertyChanged()
    {
        if (!IsInitialized)
        {
            return;
        }

        if (!IsHidden)
        {
            ApplyBackgroundEffect();
            Show();
            Recenter();
        }
        else
        {
            RemoveBackgroundEffect();
            Hide();
        }
    }

    private void ApplyBackgroundEffect()
    {
        if (Owner is null)
        {
            return;
        }

        Owner.IsHitTestVisible = false;

        // Disposing older subscriptions first keeps repeated applies, such as IsHidden toggling,
        // from stacking handlers.
        _subscriptions?.Dispose();
        _subscriptions = new CompositeDisposable();

        Observable.FromEventPattern<PixelPointEventArgs>(Owner, nameof(Owner.PositionChanged))
            .Subscribe(_ => Recenter())
            .DisposeWith(_subscriptions);

        // Skip(1) drops the value WhenAnyValue emits at once, so only later bound changes
        // recenter.
        Owner.WhenAnyValue(o => o.Bounds)
            .Skip(1)
            .Subscribe(_ => Recenter())
            .DisposeWith(_subscriptions);

        // Drops an overlay left from an earlier apply so only one is tracked.
        TryRemoveOwnerOverlay();

        _ownerOverlay = new BlurBorder
        {
            Name = OverlayBackgroundElement,
            CustomEffect = ImageEffect.SaturationFade
        };

        // Huge spans make the overlay cover every row and column whatever the grid's size.
        _ownerOverlay.SetValue(Grid.RowSpanProperty, int.MaxValue);
        _ownerOverlay.SetValue(Grid.ColumnSpanProperty, int.MaxValue);

        // Only the first Grid found gets the overlay; with none, no overlay shows yet the owner
        // stays unclickable.
        Owner.FindDescendantOfType<Grid>(false)?.Children.Add(_ownerOverlay);
    }

    private void RemoveBackgroundEffect()
    {
        if (Owner is null)
        {
            return;
        }

        Owner.IsHitTestVisible = true;

        _subscriptions?.Dispose();

        TryRemoveOwnerOverlay();
    }

    private void TryRemoveOwnerOverlay()
    {
        if (_ownerOverlay is not null)
        {
            (_ownerOverlay.Parent as Grid)?.Children.Remove(_ownerOverlay);
            // Clearing the field makes a second removal a no-op.
            _ownerOverlay = null;
        }
    }
}
