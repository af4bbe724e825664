using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Read-only colour value. Json.NET fills it through the marked constructor, so the parameter
    /// names must stay matched to the property names.
    /// </summary>
    public class ElementColor
    {
        private string _colorName;
        private Color _color;
        private bool _isTransparent;

        public string ColorName
        {
            get { return _colorName; }
        }
        public Color Color
        {
            get { return _color; }
        }
        public bool IsTransparent
        {
            get { return _isTransparent; }
        }
      

        /// <summary>
        /// Json.NET matches these parameters to JSON properties by name, ignoring case. If a
        /// parameter is renamed, its value arrives as a default.
        /// </summary>
        [JsonConstructor]
        public ElementColor(string colorName, Color color, bool isTransparent)
        {
            _colorName = colorName;
            _color = color;
            _isTransparent = isTransparent;
        }
    }

    /// <summary>
    /// Enter and exit effects for an element.
    /// </summary>
    public enum TransitionTypes
    {
        None,
        FlyIn,
        FlyOut,
        Fade
    }

    /// <summary>
    /// Type of graphic elements
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Rectangle element
        /// </summary>
        Rectangle,
        /// <summary>
        /// Ellipse element
        /// </summary>
        Ellipse,
        /// <summary>
        /// Text element
        /// </summary>
        TextElement,
        /// <summary>
        /// Line element
        /// </summary>
        LineElement,
        /// <summary>
        /// Arrow element
        /// </summary>
        ArrowElement,
        /// <summary>
        /// Image element
        /// </summary>
        ImageElement,
        /// <summary>
        /// FreeHand element
        /// </summary>
        FreeHandElement,
        /// <summary>
        /// Text overlay info
        /// </summary>
        TextOverlayInfo
    }

    /// <summary>
    /// Saved by name through StringEnumConverter on ArrowElement, so member names are part of the
    /// saved format.
    /// </summary>
    public enum ArrowElementTypes
    {
        /// <summary>
        /// The right arrow element
        /// </summary>
        RightArrow,
        /// <summary>
        /// The left arrow element
        /// </summary>
        LeftArrow,
        /// <summary>
        /// The up arrow element
        /// </summary>
        UpArrow,
        /// <summary>
        /// The down arrow element
        /// </summary>
        DownArrow,

        /// <summary>
        /// The horizontal double-raw arrow element
        /// </summary>
        HorizontalArrow,

        /// <summary>
        /// The vertical double-raw arrow element
        /// </summary>
        VerticalArrow

    }

    /// <summary>
    /// Marker drawn at one end of a line. LineElement stores it as a number, so member order is
    /// part of the saved format.
    /// </summary>
    public enum LineArrowTypes
    {
        None,
        Arrow,
        Line
    }

    /// <summary>
    /// Saved by name, so renaming a member breaks loading of older data.
    /// </summary>
    public enum LineElementTypes
    {
        /// <summary>
        /// Normal line
        /// </summary>
        NormalLine,
        /// <summary>
        /// Line for passing element
        /// </summary>
        PassingLine,
        /// <summary>
        /// Line for shooting element
        /// </summary>
        ShootingLine,
        /// <summary>
        /// Line for movement element
        /// </summary>
        MovementLine,
        /// <summary>
        /// Element of a screen
        /// </summary>
        ScreenLine,
        /// <summary>
        /// Element of dribbling lines
        /// </summary>
        DribblingLines,
        /// <summary>
        /// Arrow line element
        /// </summary>
        ArrowLine,

        /// <summary>
        /// Double arrow element
        /// </summary>
        DoubleArrowLine
    }

    /// <summary>
    /// Alignment choices for placing an element.
    /// </summary>
    public enum ElementPosition
    {
        HorizontalLeft,
        HorizontalCenter,
        HorizontalRight,
        VerticalTop,
        VerticalCenter,
        VerticalBottom
    }

    /// <summary>
    /// Saved by name on GraphicsElement, so member names must stay as they are.
    /// </summary>
    public enum StrokeTypes
    {
        /// <summary>
        /// Solid stroke
        /// </summary>
        SolidStroke,
        /// <summary>
        /// Element with dots stroke
        /// </summary>
        DotsStroke,
        /// <summary>
        /// Element with lines stroke 
        /// </summary>
        LinesStroke,
        /// <summary>
        /// Element with lined dots stroke
        /// </summary>
        LineDotStroke,
        /// <summary>
        /// Element with lined and long lined dots stroke. _ _ . .  . _ _  . _ _
        /// </summary>
        LongLineDotStroke,
        /// <summary>
        /// Element with lined and long lined dots stroke. _ _ . ..  . _ _  . _ _
        /// </summary>
        LongLineDoubleDotStroke
    }

    /// <summary>
    /// Saved by name. None means no alignment is set.
    /// </summary>
    public enum HorizontalAlignments
    {
        None,
        Left,
        Right,
        Center
    }

    /// <summary>
    /// Saved by name. None means no alignment is set.
    /// </summary>
    public enum VerticalAlignments
    {
        None,
        Top,
        Bottom,
        Center
    }
}
