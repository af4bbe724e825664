/*
 * A button that either runs its Command or, when CanOpenFlyout is true, opens a Flyout built from
 * MenuContent. Changing Flyout resubscribes to that flyout's IsOpen so IsFlyoutOpen follows it,
 * and changing IsFlyoutOpen shows or hides the flyout in turn. Presenter classes are applied to
 * each new flyout, and any change to CanOpenFlyout closes an open flyout.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.Behaviors;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Editor;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

public class TextOverlayMenuButton : ToggleButton
{
    private bool _isFlyoutOpen;

    private IDisposable? _isFlyoutOpenDisposable;

    public static readonly StyledProperty<object?> MenuContentProperty =
        AvaloniaProperty.Register<TextOverlayMenuButton, object?>(nameof(MenuContent));

    public static readonly StyledProperty<Classes?> FlyoutPresenterClassesProperty =
        AvaloniaProperty.Register<TextOverlayMenuButton, Classes?>(nameof(FlyoutPresenterClasses));

    public static readonly DirectProperty<TextOverlayMenuButton, bool> IsFlyoutOpenProperty =
        AvaloniaProperty.RegisterDirect<TextOverlayMenuButton, bool>(
            nameof(IsFlyoutOpen),
            button => button.IsFlyoutOpen,
            (b, value) => b.IsFlyoutOpen = value);

    public static readonly StyledProperty<bool> CanOpenFlyoutProperty =
        AvaloniaProperty.Register<TextOverlayMenuButton, bool>(nameof(CanOpenFlyout));

    public object? MenuContent
    {
        get => GetValue(MenuContentProperty);
        set => SetValue(MenuContentProperty, value);
    }

    public Classes? FlyoutPresenterClasses
    {
        get => GetValue(FlyoutPresenterClassesProperty);
        set => SetValue(FlyoutPresenterClassesProperty, value);
    }

    public bool IsFlyoutOpen
    {
        get => _isFlyoutOpen;
        set => SetAndRaise(IsFlyoutOpenProperty, ref _isFlyoutOpen, value);
    }

    public bool CanOpenFlyout
    {
        get => GetValue(CanOpenFlyoutProperty);
        set => SetValue(CanOpenFlyoutProperty, value);
    }

    static TextOverlayMenuButton()
    {
        FlyoutProperty.Changed.AddClassHandler<TextOverlayMenuButton>((button, e) => button.OnFlyoutChanged(e));
        IsFlyoutOpenProperty.Changed.AddClassHandler<TextOverlayMenuButton>((button, e) => button.OnIsFlyoutOpenChanged(e));
        FlyoutPresenterClassesProperty.Changed.AddClassHandler<TextOverlayMenuButton>((button, e) => button.OnFlyoutPresenterClassesChanged(e));
        MenuContentProperty.Changed.AddClassHandler<TextOverlayMenuButton>((button, e) => button.OnMenuContentChanged(e));
        CanOpenFlyoutProperty.Changed.AddClassHandler<TextOverlayMenuButton>((button, e) => button.OnCanOpenFlyoutChanged());
    }

    public TextOverlayMenuButton()
    {
        Interaction.GetBehaviors(this).Add(new CloseFlyoutOnClickBehavior());
    }

    /// <summary>
    /// base.OnClick is not called, so a click neither toggles IsChecked nor runs the command
    /// through the base path. hasPlatformCmd is true when the platform command modifier is held and
    /// becomes the command parameter.
    /// </summary>
    protected override void OnClick()
    {
        var hasPlatformCmd =
            DependencyResolver.Get<IKeyboardStateProvider>().GetCurrentModifiers().HasPlatformCmd();

        if (!CanOpenFlyout)
        {
            Command!.Execute(hasPlatformCmd); // NOSONAR
            return;
        }

        OpenFlyout();
    }

    private void OnCanOpenFlyoutChanged()
    {
        if (Flyout?.IsOpen ?? false)
            Flyout.Hide();
    }

    private void OnMenuContentChanged(AvaloniaPropertyChangedEventArgs e)
    {
        if (e.NewValue != null)
        {
            // Reuses the current Flyout when it is a Flyout, so only its content changes; any
            // other flyout type is replaced with a new one.
            var flyout = Flyout as Flyout ?? new Flyout();
            flyout.Content = e.NewValue;
            flyout.Placement = PlacementMode.Bottom;

            Flyout = flyout;
            return;
        }

        // Null content removes the flyout, which also disposes the IsOpen subscription in
        // OnFlyoutChanged.
        Flyout = null;
    }

    private void OnFlyoutChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // The old subscription is dropped first so a previous flyout can no longer write
        // IsFlyoutOpen; a null or non-Flyout value leaves none.
        _isFlyoutOpenDisposable?.Dispose();
        if (e.NewValue is not Flyout flyout)
        {
            return;
        }

        // WhenAnyValue also emits the current IsOpen at once, so IsFlyoutOpen matches the new
        // flyout straight away.
        _isFlyoutOpenDisposable = flyout
            .WhenAnyValue(f => f.IsOpen)
            .Subscribe(isOpen => IsFlyoutOpen = isOpen);

        if (FlyoutPresenterClasses != null)
            FlyoutPresenterClasses.CopyClasses(flyout.FlyoutPresenterClasses);
    }

    private void OnIsFlyoutOpenChanged(AvaloniaPropertyChangedEventArgs e)
    {
        var isFlyoutOpen = (bool)e.NewValue!;
        // Acting only when the states differ stops the loop with the IsOpen subscription; a true
        // value while CanOpenFlyout is false falls to Hide, so the flyout stays closed.
        if (Flyout != null && Flyout.IsOpen != isFlyoutOpen)
        {
            if (isFlyoutOpen && CanOpenFlyout)
                Flyout.ShowAt(this);
            else
                Flyout.Hide();
        }
    }

    private void OnFlyoutPresenterClassesChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Only a non-null Classes value with a current Flyout is applied; a cleared value leaves
        // the flyout's classes untouched.
        if (e.NewValue is Classes classes)
        {
            if (Flyout is Flyout flyout)
                classes.CopyClasses(flyout.FlyoutPresenterClasses);
        }
    }

    /// <summary>
    /// Styled with Button styles rather than ToggleButton styles.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Button);
}
