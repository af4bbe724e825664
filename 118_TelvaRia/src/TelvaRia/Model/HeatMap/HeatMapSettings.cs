using Pelberia.Controls.HeatMap.Contracts;
using TelvaRia.Model.HeatMap.Contracts;

namespace TelvaRia.Model.HeatMap;

/// <summary>
/// The heat map view choices the multi-game control restores and saves through
/// <see cref="TelvaRia.Model.Services.IHeatMapSettingsProvider"/>.
/// </summary>
public class HeatMapSettings
{
    public MultiGameShowType ShowType { get; set; }
    public HeatMapShowType HeatMapShowType { get; set; }
    public HeatMapZoneItemsState ZoneItemsState { get; set; }
    public ZoneTemplateType ZoneTemplateType { get; set; }
    public HeatMapShapeType ShapeType { get; set; }
    /// <summary>Null until an attempts option was chosen; the control then takes its default.</summary>
    public string AttemptsOptionKey { get; set; }
    public string BrushSetKey { get; set; }
    public bool DisplayNumbers { get; set; }
    public bool DisplayPercentages { get; set; }
}
