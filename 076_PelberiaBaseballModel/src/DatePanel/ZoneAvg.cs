namespace Pelberia.Baseball.Model.DatePanel;
public enum ZoneAvg
{
    /// <summary>
    /// Nothing selected.
    /// </summary>
    None = 0,
    InZone = 1,
    OutOfZone,
    /// <summary>
    /// The stat members use 11, 22 and 33, kept apart from the zone values 1 and 2.
    /// </summary>
    Avg = 11,
    Slg = 22,
    Babip = 33
}
