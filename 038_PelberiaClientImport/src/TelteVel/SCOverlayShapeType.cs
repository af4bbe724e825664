/*
 * Names drawing record type ids; each value matches a segment TypeIdentifier.
 */
namespace Pelberia.Client.Import.TelteVel;

public enum SCOverlayShapeType
{
    Drawing = 19,
    Vertices = 23,
    Placeholder = 24,
    ShapeData = 25,
    LineData = 26,
}
