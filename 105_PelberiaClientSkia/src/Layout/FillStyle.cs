namespace Pelberia.Client.Skia.Layout;

/// <summary>
/// Pattern used when filling an area.
/// </summary>
public enum FillStyle
{
    Solid,
    Hatched,
    CrossHatched,
    // Text overlay fill styles; they draw as a solid fill.
    Invert,
    BackgroundRectangle,
    // Fill style of the area tool; it draws as a solid fill.
    Shadow
}
