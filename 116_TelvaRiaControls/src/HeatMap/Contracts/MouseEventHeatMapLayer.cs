/*
 * Event arguments that pass one MouseInfoHeatMapLayer snapshot to heat-map layer handlers.
 */
using System;

namespace TelvaRia.Controls.HeatMap.Contracts;

public class MouseEventHeatMapLayer : EventArgs
{
    public MouseEventHeatMapLayer(MouseInfoHeatMapLayer info)
    {
        MouseInfo = info;
    }

    public MouseInfoHeatMapLayer MouseInfo { get; }
}
