/*
 * A layer control that only switches on the base position-grid drawing.
 */
using Pelberia.Controls.HeatMap;

namespace TelvaRia.Controls.HeatMap;

public class PossitionGridLayer : HeatMapLayerControl
{
    public PossitionGridLayer()
    {
        DrawPossitionGrid = true;
    }


}
