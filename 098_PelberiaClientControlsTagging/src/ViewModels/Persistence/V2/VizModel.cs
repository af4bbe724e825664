/*
 * Shape records for the version 2 canvas layout. ShapeBaseInfo holds id, type, fill, border and
 * bounds as plain values. BorderedTextShapeInfo adds text, font, image, timing, hotkey and tag
 * data, and LinkableShapeInfo adds activation and deactivation link id arrays shared by the
 * button, clip, text box and shell shapes. LinkShape, ShotChartShapeInfo and ImageShapeInfo derive
 * straight from the base. VizCanvas2 is the document root, and its Shapes list names each concrete
 * class allowed inside so XmlSerializer can write and read every item under its own element name.
 */
using System.Xml.Serialization;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2
{
    // Base class
    public abstract class ShapeBaseInfo
    {
        /// <summary>
        /// Each concrete subclass passes its fixed ShapeType. The public setter still lets
        /// deserialization replace it with the value stored in the XML.
        /// </summary>
        protected ShapeBaseInfo(ShapeType shapeType)
        {
            ShapeType = shapeType;
        }

        public string Id { get; set; }

        public ShapeType ShapeType { get; set; }

        public string Fill { get; set; }

        public ushort BorderThickness { get; set; }

        /// <summary>
        /// Kept as one string; its layout is defined by the code that converts shapes, not here.
        /// </summary>
        public string Bounds { get; set; }

        public string BorderColor { get; set; }

        public float BorderColorTransparency { get; set; }

        public FillStyle FillStyle { get; set; }
    }

    public abstract class BorderedTextShapeInfo : ShapeBaseInfo, IImageInfo
    {
        protected BorderedTextShapeInfo(ShapeType shapeType) : base(shapeType) { }
        
        public string Text { get; set; }

        public bool AutoShrinkText { get; set; }

        public string ImagePath { get; set; }
        public string ImageData { get; set; }

        public string HorizontalAlignment { get; set; }

        public string VerticalAlignment { get; set; }

        public string ImageAlignment { get; set; }

        public string ImageVerticalAlignment { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// Property initializers run before XmlSerializer reads, so a document without FamilyName
        /// keeps Helvetica. ShowTypeIndicator and ShowText below likewise stay true when their
        /// elements are absent.
        /// </summary>
        public string FamilyName { get; set; } = "Helvetica";

        public ushort Size { get; set; }

        public ushort LeadTime { get; set; }

        public ushort LagTime { get; set; }

        public bool ShowHotkey { get; set; }

        public bool ShowTypeIndicator { get; set; } = true;

        public bool ShowText { get; set; } = true;

        public HotKey.V1 Hotkey { get; set; }

        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }

        public List<SerializedTagData> Tags { get; set; }

        /// <summary>
        /// Nullable, so it has three states: not set, true or false.
        /// </summary>
        public bool? CustomTextApplied { get; set; }

        public bool IsSustained { get; set; }
    }

    public class SerializedTagData
    {
        public string EditableSubText { get; set; }

        public string Id { get; set; }

        public string CategoryId { get; set; }
    }

    /// <summary>
    /// Still listed in the VizCanvas2 Shapes array items, so stored ButtonShape elements still
    /// deserialize; CreateFrom below converts such an instance to a ManualClipShape.
    /// </summary>
    [Obsolete]
    public class ButtonShape : LinkableShapeInfo
    {
        public ButtonShape() : base(ShapeType.Button) { }
    }

    public class AutoClipShape : LinkableShapeInfo
    {
        public AutoClipShape() : base(ShapeType.AutoClip) { }
    }

    public abstract class LinkableShapeInfo : BorderedTextShapeInfo
    {
        protected LinkableShapeInfo(ShapeType shapeType) : base(shapeType) { }

        /// <summary>
        /// Ids of other shapes; this class accepts null or empty arrays.
        /// </summary>
        public string[] ActivationLinkIds { get; set; }
        public string[] DeactivationLinkIds { get; set; }
    }
    
    public class ManualClipShape : LinkableShapeInfo
    {
        public ManualClipShape() : base(ShapeType.ManualClip) { }

        public string[] ExclusiveLinkIds { get; set; }

        /// <summary>
        /// Copies values member by member. Tags and the link id arrays are shared with the source
        /// button, not cloned, and ExclusiveLinkIds stays null.
        /// </summary>
        public static ManualClipShape CreateFrom(ButtonShape button)
        {
            return new ManualClipShape
            {
                ShapeType = ShapeType.ManualClip,
                Id = button.Id,
                Fill = button.Fill,
                FillStyle = button.FillStyle,
                BorderThickness = button.BorderThickness,
                Bounds = button.Bounds,
                BorderColor = button.BorderColor,
                BorderColorTransparency = button.BorderColorTransparency,
                Text = button.Text,
                AutoShrinkText = button.AutoShrinkText,
                ImagePath = button.ImagePath,
                ImageData = button.ImageData,
                HorizontalAlignment = button.ImageAlignment, // Non-typo intentionally
                VerticalAlignment = button.VerticalAlignment,
                ImageAlignment = button.ImageAlignment,
                ImageVerticalAlignment = button.ImageVerticalAlignment,
                Color = button.Color,
                FamilyName = button.FamilyName,
                Size = button.Size,
                LeadTime = button.LeadTime,
                LagTime = button.LagTime,
                ShowHotkey = button.ShowHotkey,
                ShowTypeIndicator = button.ShowTypeIndicator,
                Hotkey = button.Hotkey,
                IsBold = button.IsBold,
                IsItalic = button.IsItalic,
                IsUnderline = button.IsUnderline,
                ShowText = button.ShowText,
                Tags = button.Tags,
                CustomTextApplied = button.CustomTextApplied,
                ActivationLinkIds = button.ActivationLinkIds,
                DeactivationLinkIds = button.DeactivationLinkIds,
            };
        }
    }

    public class LinkShape : ShapeBaseInfo
    {
        /// <summary>
        /// Files that lack LinkType load as exclusive links.
        /// </summary>
        public LinkType LinkType { get; set; } = LinkType.Exclusive;

        public LinkShape() : base(ShapeType.Link) { }

        /// <summary>
        /// Endpoints are stored as shape ids; TaggingModelSerializer writes a link only when both
        /// of its ends are set.
        /// </summary>
        public string FromShapeId { get; set; }

        public string ToShapeId { get; set; }

        public string CurvePoint { get; set; }
    }

    public class TextBoxShape : LinkableShapeInfo
    {
        public TextBoxShape() : base(ShapeType.TextBox) { }
    }

    public class ShellShape : LinkableShapeInfo
    {
        public ShellShape() : base(ShapeType.Shell) { }
    }

    public class ShotChartShapeInfo : ShapeBaseInfo
    {
        public ShotChartShapeInfo() : base(ShapeType.ShotChart) { }

        public string Court { get; set; }

        public bool ShowZones { get; set; }

        /// <summary>
        /// A plain int with no range check.
        /// </summary>
        public int CourtRotationQuarters { get; set; }
    }

    public class ImageShapeInfo : ShapeBaseInfo, IImageInfo
    {
        public ImageShapeInfo() : base(ShapeType.Image) { }

        public string ImagePath { get; set; }
        public string ImageData { get; set; }
        public string ImageAlignment { get; set; }
        public string ImageVerticalAlignment { get; set; }
    }

    [XmlRoot(ElementName = "VizCanvas", Namespace = "")]
    public class VizCanvas2
    {
        [XmlElementAttribute(ElementName = "Id", IsNullable = false,
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Id { get; set; }

        [XmlElementAttribute(ElementName = "Version", IsNullable = false,
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Version { get; set; }

        [XmlElementAttribute(ElementName = "Mode", IsNullable = false,
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Mode { get; set; }

        [XmlElementAttribute(ElementName = "Name", IsNullable = false,
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [XmlElementAttribute(ElementName = "ShowToolbarButtonText", IsNullable = false,
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ShowToolbarButtonText { get; set; }

        [XmlAttributeAttribute(AttributeName = "xsi",
            Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }

        [XmlAttributeAttribute(AttributeName = "xsd",
            Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsd { get; set; }
        
        /// <summary>
        /// Has no attribute, so XmlSerializer writes it as an element named BkgColor by default.
        /// TaggingModelSerializer fills it from the canvas background colour.
        /// </summary>
        public string BkgColor { get; set; }

        [XmlElement(ElementName = "IsDisplayHotkeyEnabled", IsNullable = false,
            Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsDisplayHotkeyEnabled { get; set; }

        /// <summary>
        /// Every concrete subclass placed in this list must be declared here, since XmlSerializer
        /// rejects unlisted derived types. Each item is written under its class name, for example
        /// ShotChartShapeInfo, and that name picks the class when reading. ButtonShape here is the
        /// obsolete V2 class.
        /// </summary>
        [XmlArray("Shapes")]
        [XmlArrayItem(Type = typeof(ButtonShape))]
        [XmlArrayItem(Type = typeof(ManualClipShape))]
        [XmlArrayItem(Type = typeof(AutoClipShape))]
        [XmlArrayItem(Type = typeof(TextBoxShape))]
        [XmlArrayItem(Type = typeof(ShellShape))]
        [XmlArrayItem(Type = typeof(LinkShape))]
        [XmlArrayItem(Type = typeof(ShotChartShapeInfo))]
        [XmlArrayItem(Type = typeof(ImageShapeInfo))]
        public List<ShapeBaseInfo> Shapes { get; set; }
    }
}
