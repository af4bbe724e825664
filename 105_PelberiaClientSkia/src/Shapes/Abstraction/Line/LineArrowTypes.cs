/*
 * Two enums: the arrow styles for each end of a line, and the kinds of line element, several of
 * which are marked obsolete.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction.Line;

public enum LineArrowTypes
{
    None,
    Arrow,
    Line,
    Handoff,
}

public enum LineElementTypes
{
    NormalLine,
    PassingLine,
    ShootingLine,
    [System.Obsolete] MovementLine,
    [System.Obsolete] ScreenLine,
    DribblingLines,
    [System.Obsolete] ArrowLine,
    [System.Obsolete] DoubleArrowLine,
}
