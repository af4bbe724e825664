using System;
using Avalonia.Input;

namespace TelvaRia.Controls.HeatMap.Contracts;

/// <summary>
/// The pointer and UI-settings side of a heat map layer: the host passes its pointer events to
/// each layer that handles mouse events, and tells the layers when the UI settings change.
/// </summary>
public interface IHeatMapLayerUI
{
    bool HandleMouseEvents { get; }

    event EventHandler<MouseEventHeatMapLayer> LayerMouseClick;

    event EventHandler<MouseEventHeatMapLayer> LayerMouseMove;

    void HandlePointerPressed(object sender, PointerPressedEventArgs e);

    void HandlePointerMoved(object sender, PointerEventArgs e, out bool capture);

    void HandlePointerReleased(object sender, PointerReleasedEventArgs e);

    void HandlePointerLeave(object sender, PointerEventArgs e);

    void OnUISettingsChanged();
}
