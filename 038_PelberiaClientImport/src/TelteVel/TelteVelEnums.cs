/*
 * Numeric codes read from drawing records; each is cast straight from a raw integer, so unlisted
 * values can appear.
 */
namespace Pelberia.Client.Import.TelteVel;
public enum SCFillType
{
    None = 0,
    Color = 1,
    Gradient = 2,
    Image = 4
}

public enum SCShapedObjectType
{
    Rectangle = 1,
    Ellipse = 2,

    RoundedRectangle = 4,
}

public enum SCTextAlignment
{
    Left = 0,
    Right = 1,
    Center = 2,
    Justified = 3
}

public enum SCImageFillType
{
    Stretch = 0,
    Tile = 1
}
