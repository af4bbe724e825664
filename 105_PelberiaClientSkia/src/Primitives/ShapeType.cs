using System;

namespace Pelberia.Client.Skia.Primitives;
public enum ShapeType
{
    None,
    FilledRectangle,
    Circle,
    TextBox,
    Shell,
    Arrow,
    /// <summary>
    /// Kept so that existing numeric values do not shift.
    /// </summary>
    [Obsolete("Not used anymore.")]
    Button,
    Line,
    EditableTextBox,
    BulkTextOverlay,
    FreeHand,
    Image,
    AutoClip,
    ManualClip,
    Link,
    FreeHandLive,
    ShotChart,
    Sticker,
    Spotlight,
    Angle,
    MultiLine,
    Region,
    TitleSlideTextBox,
    OutlinedRectangle,
    Action,
    ActionMaster,
    LegacyText,
    ShapeLink,
    DynamicShell,
    Ellipse
}
