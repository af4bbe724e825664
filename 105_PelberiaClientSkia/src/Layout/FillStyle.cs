namespace Pelberia.Client.Skia.Layout;

/// <summary>
/// Pattern used when filling an area.
/// </summary>
public enum FillStyle
{
    Solid,
    Hatched,
    CrossHatched
}
