namespace TelvaRia.Controls.HeatMap.Metadata
{
    /// <summary>
    /// Which grid cells of a region the metadata takes: those inside it, on its border, outside
    /// it, or inside/outside together with the border.
    /// </summary>
    public enum CellsMetadataRegionType
    {
        Inner,
        Border,
        Outer,
        InnerAndBorder,
        OuterAndBorder
    }
}
