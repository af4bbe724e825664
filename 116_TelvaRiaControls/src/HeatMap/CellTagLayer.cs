/*
 * Highlights the grid cells whose Tag is the very object held in the bindable CellTag property.
 */
using Avalonia;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap;

public class CellTagLayer : SpecificCellsDrawLayer
{
    public static readonly StyledProperty<object> CellTagProperty =
        AvaloniaProperty.Register<CellTagLayer, object>(nameof(CellTag));
    public CellTagLayer()
    {
    } 
    public object CellTag
    {
        get => GetValue(CellTagProperty);
        set => SetValue(CellTagProperty, value);
    }


    /// <summary>
    /// With CellTag typed as object, == tests reference identity, so equal boxed numbers never
    /// match.
    /// </summary>
    protected override bool IsCellNeedToBeDrawn(HeatMapPossitionGridCell cell)
    {
        return cell.Tag == CellTag;
    }
}
