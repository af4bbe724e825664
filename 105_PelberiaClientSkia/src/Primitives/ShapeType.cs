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
    Ellipse,
    // Tagging canvas shapes (buttons, labels, containers and the tagging variants of the drawn shapes).
    Tagging,
    ButtonTag,
    ButtonText,
    ImageButton,
    Checkbox,
    Reset,
    SimpleAction,
    ActionableShape,
    ManualClipActionableShape,
    AutomaticClipButtonShape,
    ManualClipButtonShape,
    Container,
    VizElement,
    RectTagging,
    EllipseTagging,
    TextTagging,
    TaggableTextBox,
    CurveOne,
    ShotChartOverlay,
    LineBox,
    Tds_replay,
    // Text overlay tools.
    Crosshair,
    PointerToPoint,
    PointerTailed,
    TailedRectangle,
    TailedTextBox,
    SubtitleTextBox,
    DashedRectangle,
    DashedCircle,
    Btd_banner,
    // The tagging canvas's label (and its file form's name for it) is the text box shape.
    Label = TextBox,
    Unirect = TextBox,
    // The text overlay bar's Rectangle tool draws the outlined rectangle shape.
    Rectangle = OutlinedRectangle,
    // Its Text tool draws the editable text box.
    Text = EditableTextBox,
    // The tagging header's select tool draws nothing: it is the canvas's no-shape type.
    Selection = None,
    // The bar's Area tool draws the region shape, its Scribble tool (and the import's FreeHandDraw) the freehand
    // stroke, and its Telestrate tool (FreeHandDrawLive) the live freehand stroke.
    Area = Region,
    Freehand = FreeHand,
    FreeHandDraw = FreeHand,
    Scribble = FreeHand,
    FreeHandDrawLive = FreeHandLive,
    Telestrate = FreeHandLive
}
