namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The enum stating the load state of the ZoneSpray charts
/// </summary>
public enum ZoneSprayChartsLoadState
{
    /// <summary>
    /// No charts loaded
    /// </summary>
    None,
    
    /// <summary>
    /// Some of the charts loaded
    /// </summary>
    Partial,
    
    /// <summary>
    /// All the charts loaded in the chart list
    /// </summary>
    Full
}
