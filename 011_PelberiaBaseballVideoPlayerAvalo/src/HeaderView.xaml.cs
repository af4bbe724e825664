/*
 * Loads the header's XAML layout, looks up six named controls, and forwards clicks on the header
 * through CustomPointerPressed unless the press lands inside one of the three drop-downs. Every
 * press is then marked handled.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

public partial class HeaderView : UserControl
{
    internal global::Pelberia.Controls.WatermarkDropDown AnglesDropDown;
    internal global::Pelberia.Controls.WatermarkDropDown PreRollCombo;
    internal global::Pelberia.Controls.WatermarkDropDown AssetTypeFilter;
    internal global::Avalonia.Controls.Button SendToEditor;
    internal global::Avalonia.Controls.Primitives.ToggleButton PopupButton;
    internal global::Avalonia.Controls.Primitives.ToggleButton PopUpFullScreenButton;

    /// <summary>
    /// A field stays null when no name scope exists or no control has that name, and the
    /// constructor's handler would then throw on the first press.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        AnglesDropDown = nameScope?.Find<global::Pelberia.Controls.WatermarkDropDown>("AnglesDropDown");
        PreRollCombo = nameScope?.Find<global::Pelberia.Controls.WatermarkDropDown>("PreRollCombo");
        AssetTypeFilter = nameScope?.Find<global::Pelberia.Controls.WatermarkDropDown>("AssetTypeFilter");
        SendToEditor = nameScope?.Find<global::Avalonia.Controls.Button>("SendToEditor");
        PopupButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("PopupButton");
        PopUpFullScreenButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("PopUpFullScreenButton");
    }

    // a custom event to bubble the pointer pressed event up so we can persist headerView clicks
    public event EventHandler<PointerPressedEventArgs>? CustomPointerPressed;

    public HeaderView()
    {
        InitializeComponent();

        // Because Handled is set on every press, outer PointerPressed handlers never see it, so
        // listeners must subscribe to CustomPointerPressed instead.
        PointerPressed += (s, e) =>
        {
            // if we are not over anything that will be using the pointer pressed event
            if (!AnglesDropDown.Bounds.Contains(e.GetPosition(this)) &&
                !PreRollCombo.Bounds.Contains(e.GetPosition(this)) &&
                !AssetTypeFilter.Bounds.Contains(e.GetPosition(this)))
            {
                CustomPointerPressed?.Invoke(s, e);
            }

            // wee don't care about the basic hander
            e.Handled = true;
        };
    }
}
