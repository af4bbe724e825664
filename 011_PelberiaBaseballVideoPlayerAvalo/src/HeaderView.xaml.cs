using Avalonia.Controls;
using Avalonia.Input;
using System;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

public partial class HeaderView : UserControl
{
    // a custom event to bubble the pointer pressed event up so we can persist headerView clicks
    public event EventHandler<PointerPressedEventArgs>? CustomPointerPressed;

    public HeaderView()
    {
        InitializeComponent();

        // Every press is marked handled, so the owner learns of header clicks only through
        // CustomPointerPressed, and never for presses inside the three drop-downs.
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
