/*
 * XmlSerializer data classes for the older VizCanvas document layout. VizCanvas holds identifying
 * text fields and a Container of default text alignment and back colour. VizElement describes a
 * tree of elements, each carrying geometry, colours, text, tag timing values, optional Shortcuts
 * and a nested Elements list. Values stay as the strings, floats, bytes and bools found in the
 * XML, with no conversion or validation. Optional value-type elements use paired Specified flags
 * so absence can be told apart from zero or false. Each class has a public parameterless
 * constructor, explicit or implicit, through which the serializer creates instances.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V1
{

    /// <summary>
    /// Root element VizCanvas in no namespace, the same root name that VizCanvas2 uses.
    /// </summary>
    [XmlRootAttribute(ElementName = "VizCanvas", Namespace = "")]
    public class VizCanvas
    {
        /// <summary>
        /// IsNullable=false makes the serializer omit the element when the string is null instead
        /// of writing a nil marker. Unqualified writes it without a namespace prefix. The same pair
        /// repeats on the elements below.
        /// </summary>
        [XmlElementAttribute(ElementName="Id", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Id  { get;set; }

        /// <summary>
        /// A free string; nothing in this class interprets it.
        /// </summary>
        [XmlElementAttribute(ElementName="Version", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Version  { get;set; }

        [XmlElementAttribute(ElementName="Mode", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Mode  { get;set; }

        [XmlElementAttribute(ElementName="Name", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name  { get;set; }

        [XmlElementAttribute(ElementName="ShowToolbarButtonText", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ShowToolbarButtonText  { get;set; }

        /// <summary>
        /// Maps the xmlns:xsi declaration on the root element to a plain string attribute; Xsd does
        /// the same for xmlns:xsd.
        /// </summary>
        [XmlAttributeAttribute(AttributeName="xsi", Namespace= "http://www.w3.org/2000/xmlns/")]
        public string Xsi  { get;set; }

        [XmlAttributeAttribute(AttributeName="xsd", Namespace= "http://www.w3.org/2000/xmlns/")]
        public string Xsd  { get;set; }

        /// <summary>
        /// Holds canvas-wide text alignment and back colour, and is the only child object the
        /// canvas carries.
        /// </summary>
        [XmlElementAttribute(ElementName="Container", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Container Container  { get;set; }


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the root while reading.
        /// </summary>
        public VizCanvas()  {
            
        }
    }
    
    
    
    /// <summary>
    /// Canvas-level defaults; all three values are kept as raw strings with no parsing.
    /// </summary>
    [XmlRootAttribute(ElementName = "Container", Namespace = "")]
    public class Container
    {
        [XmlElementAttribute(ElementName="TextHorizontalAlignment", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TextHorizontalAlignment  { get;set; }

        [XmlElementAttribute(ElementName="TextVerticalAlignment", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TextVerticalAlignment  { get;set; }

        [XmlElementAttribute(ElementName="BackColor", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BackColor  { get;set; }


        /// <summary>
        /// Needed by XmlSerializer for the same reason as the VizCanvas constructor.
        /// </summary>
        public Container()  {
            
        }
    }
    
    
    
    /// <summary>
    /// AnonymousType keeps this type from appearing as a named type in a generated schema. The root
    /// name Shortcuts applies only when an instance is serialized on its own; inside VizElement the
    /// element name comes from the property attribute.
    /// </summary>
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    [XmlRootAttribute("Shortcuts", Namespace="", IsNullable=false)]
    public class Shortcuts
    {
        private ShortcutsUniShortcut uniShortcutField;
    
    
        /// <summary>
        /// Serialized as a UniShortcut child element; a null value leaves the element out.
        /// </summary>
        public ShortcutsUniShortcut UniShortcut {
            get {
                return this.uniShortcutField;
            }
            set {
                this.uniShortcutField = value;
            }
        }
    }
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class ShortcutsUniShortcut
    {
        private string[] keysField;
    
    
        /// <summary>
        /// Written as a Keys element holding one UniKeys element per string. With IsNullable=false,
        /// null entries are left out rather than written as nil.
        /// </summary>
        [XmlArrayItemAttribute("UniKeys", IsNullable=false)]
        public string[] Keys {
            get {
                return this.keysField;
            }
            set {
                this.keysField = value;
            }
        }
    }
    
    
    /// <summary>
    /// One node of a nested element tree; each node carries its own geometry, styling, tag timing
    /// and children.
    /// </summary>
    [XmlRootAttribute(ElementName = "VizElement", Namespace = "")]
    public class VizElement
    {
        /// <summary>
        /// Plain backing fields for the properties below. The FieldSpecified booleans pair with the
        /// optional value-type fields.
        /// </summary>
        private string textHorizontalAlignmentField ;
        private string textVerticalAlignmentField;
        private string textOrientationField;
        private string idField;
        private float xField;
        private float yField;
        private float widthField;
        private float heightField;
        /// <summary>
        /// Byte fields limit font size, stroke size, timing values and scale to 0 through 255. XML
        /// values outside that range make deserialization fail.
        /// </summary>
        private byte fontSizeField;
        private string foreColorField;
        private string backColorField;
        private string strokeColorField;
        private byte strokeSizeField;
        private string titleField;
        private bool showTextField;
        private object stringTagField;
        private object tagonomyNodeIdsField;
        private byte leadTimeSecondsField;
        /// <summary>
        /// Stays false until set, and while false the matching element is not written.
        /// </summary>
        private bool leadTimeSecondsFieldSpecified;
        private byte lagTimeSecondsField;
        private bool lagTimeSecondsFieldSpecified;
        private bool leadTimeEnabledField;
        private bool leadTimeEnabledFieldSpecified;
        private bool lagTimeEnabledField;
        private bool lagTimeEnabledFieldSpecified;
        private byte tagStartTimeField;
        private bool tagStartTimeFieldSpecified;
        private byte tagEndTimeField;
        private bool tagEndTimeFieldSpecified;
        private string tagField;
        private bool isCollapsedField;
        private bool isCollapsedFieldSpecified;
        private byte scaleField;
        private bool scaleFieldSpecified;
    
        [XmlElementAttribute(ElementName="TextHorizontalAlignment", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TextHorizontalAlignment  { 
            get { 
                return this.textHorizontalAlignmentField; 
            }
            set {
                this.textHorizontalAlignmentField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="TextVerticalAlignment", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TextVerticalAlignment  { 
            get { 
                return this.textVerticalAlignmentField; 
            }
            set {
                this.textVerticalAlignmentField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="TextOrientation", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TextOrientation  { 
            get { 
                return this.textOrientationField; 
            }
            set {
                this.textOrientationField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="Id", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Id  { 
            get { 
                return this.idField; 
            }
            set {
                this.idField = value; 
            }    
        }
	
        /// <summary>
        /// Position and size are floats read straight from the XML; nothing here checks for
        /// negative or zero sizes.
        /// </summary>
        [XmlElementAttribute(ElementName="X", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float X  { 
            get { 
                return this.xField; 
            }
            set {
                this.xField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="Y", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float Y  { 
            get { 
                return this.yField; 
            }
            set {
                this.yField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="Width", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float Width  { 
            get { 
                return this.widthField; 
            }
            set {
                this.widthField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="Height", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float Height  { 
            get { 
                return this.heightField; 
            }
            set {
                this.heightField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="FontSize", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte FontSize  { 
            get { 
                return this.fontSizeField; 
            }
            set {
                this.fontSizeField = value; 
            }    
        }
	
        /// <summary>
        /// Colours stay as strings, and their format is not checked here.
        /// </summary>
        [XmlElementAttribute(ElementName="ForeColor", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ForeColor  { 
            get { 
                return this.foreColorField; 
            }
            set {
                this.foreColorField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="BackColor", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BackColor  { 
            get { 
                return this.backColorField; 
            }
            set {
                this.backColorField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="StrokeColor", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StrokeColor  { 
            get { 
                return this.strokeColorField; 
            }
            set {
                this.strokeColorField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="StrokeSize", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte StrokeSize  { 
            get { 
                return this.strokeSizeField; 
            }
            set {
                this.strokeSizeField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="Title", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Title  { 
            get { 
                return this.titleField; 
            }
            set {
                this.titleField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="ShowText", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool ShowText  { 
            get { 
                return this.showTextField; 
            }
            set {
                this.showTextField = value; 
            }    
        }
	
        /// <summary>
        /// Typed as object, as TagonomyNodeIds is, so these elements are not bound to a fixed .NET
        /// type.
        /// </summary>
        [XmlElementAttribute(ElementName="StringTag", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object StringTag  { 
            get { 
                return this.stringTagField; 
            }
            set {
                this.stringTagField = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="TagonomyNodeIds", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object TagonomyNodeIds  { 
            get { 
                return this.tagonomyNodeIdsField; 
            }
            set {
                this.tagonomyNodeIdsField = value; 
            }    
        }
	
        /// <summary>
        /// Optional element. XmlSerializer pairs LeadTimeSeconds with LeadTimeSecondsSpecified by
        /// name, so the element is written only when that flag is true. Reading sets the flag when
        /// the element is present.
        /// </summary>
        [XmlElementAttribute(ElementName="LeadTimeSeconds", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte LeadTimeSeconds  { 
            get { 
                return this.leadTimeSecondsField; 
            }
            set {
                this.leadTimeSecondsField = value; 
            }    
        }

        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML; the serializer still reads and writes it
        /// through the name pairing.
        /// </summary>
        [XmlIgnore]
        public bool LeadTimeSecondsSpecified  { 
            get { 
                return this.leadTimeSecondsFieldSpecified; 
            }
            set {
                this.leadTimeSecondsFieldSpecified = value; 
            }    
        }
	
        /// <summary>
        /// Same optional pattern as LeadTimeSeconds, paired with LagTimeSecondsSpecified.
        /// </summary>
        [XmlElementAttribute(ElementName="LagTimeSeconds", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte LagTimeSeconds  { 
            get { 
                return this.lagTimeSecondsField; 
            }
            set {
                this.lagTimeSecondsField = value; 
            }    
        }

        [XmlIgnore]
        public bool LagTimeSecondsSpecified  { 
            get { 
                return this.lagTimeSecondsFieldSpecified; 
            }
            set {
                this.lagTimeSecondsFieldSpecified = value; 
            }    
        }
	
        /// <summary>
        /// A bool with a Specified flag, so a missing element can be told apart from an explicit
        /// false.
        /// </summary>
        [XmlElementAttribute(ElementName="LeadTimeEnabled", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool LeadTimeEnabled  { 
            get { 
                return this.leadTimeEnabledField; 
            }
            set {
                this.leadTimeEnabledField = value; 
            }    
        }

        [XmlIgnore]
        public bool LeadTimeEnabledSpecified  { 
            get { 
                return this.leadTimeEnabledFieldSpecified; 
            }
            set {
                this.leadTimeEnabledFieldSpecified = value; 
            }    
        }
	
        [XmlElementAttribute(ElementName="LagTimeEnabled", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool LagTimeEnabled  { 
            get { 
                return this.lagTimeEnabledField; 
            }
            set {
                this.lagTimeEnabledField = value; 
            }    
        }

        [XmlIgnore]
        public bool LagTimeEnabledSpecified  { 
            get { 
                return this.lagTimeEnabledFieldSpecified; 
            }
            set {
                this.lagTimeEnabledFieldSpecified = value; 
            }    
        }
	
        /// <summary>
        /// Optional via TagStartTimeSpecified; the byte type caps it at 255, whatever unit it
        /// holds.
        /// </summary>
        [XmlElementAttribute(ElementName="TagStartTime", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte TagStartTime  { 
            get { 
                return this.tagStartTimeField; 
            }
            set {
                this.tagStartTimeField = value; 
            }    
        }

        [XmlIgnore]
        public bool TagStartTimeSpecified  { 
            get { 
                return this.tagStartTimeFieldSpecified; 
            }
            set {
                this.tagStartTimeFieldSpecified = value; 
            }    
        }
	
        /// <summary>
        /// Optional via TagEndTimeSpecified; nothing here compares it with TagStartTime.
        /// </summary>
        [XmlElementAttribute(ElementName="TagEndTime", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte TagEndTime  { 
            get { 
                return this.tagEndTimeField; 
            }
            set {
                this.tagEndTimeField = value; 
            }    
        }

        [XmlIgnore]
        public bool TagEndTimeSpecified  { 
            get { 
                return this.tagEndTimeFieldSpecified; 
            }
            set {
                this.tagEndTimeFieldSpecified = value; 
            }    
        }
	
        /// <summary>
        /// Unlike the timing values, this string has no Specified flag; only a null value omits it.
        /// </summary>
        [XmlElementAttribute(ElementName="Tag", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Tag  { 
            get { 
                return this.tagField; 
            }
            set {
                this.tagField = value; 
            }    
        }
	
        /// <summary>
        /// Optional via IsCollapsedSpecified; when the element is absent, the value reads as false
        /// and the flag stays false.
        /// </summary>
        [XmlElementAttribute(ElementName="IsCollapsed", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsCollapsed  { 
            get { 
                return this.isCollapsedField; 
            }
            set {
                this.isCollapsedField = value; 
            }    
        }

        [XmlIgnore]
        public bool IsCollapsedSpecified  { 
            get { 
                return this.isCollapsedFieldSpecified; 
            }
            set {
                this.isCollapsedFieldSpecified = value; 
            }    
        }
	
        /// <summary>
        /// Optional via ScaleSpecified and stored as a whole-number byte.
        /// </summary>
        [XmlElementAttribute(ElementName="Scale", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte Scale  { 
            get { 
                return this.scaleField; 
            }
            set {
                this.scaleField = value; 
            }    
        }

        [XmlIgnore]
        public bool ScaleSpecified  { 
            get { 
                return this.scaleFieldSpecified; 
            }
            set {
                this.scaleFieldSpecified = value; 
            }    
        }

        /// <summary>
        /// A null value leaves the Shortcuts element out; when present, its content follows the
        /// Shortcuts and ShortcutsUniShortcut classes.
        /// </summary>
        [XmlElementAttribute("Shortcuts", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Shortcuts Shortcuts  { 
            get; 
            set; 
        }

        /// <summary>
        /// Children of this element, nested to any depth. Each item is written and read under its
        /// class name, VizEditButton, VizLabelButton or VizContainer, and that name is how the
        /// serializer picks the subclass to create.
        /// </summary>
        [XmlArrayAttribute(ElementName="Elements", IsNullable=false, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Type=typeof(VizEditButton))]
        [XmlArrayItemAttribute(Type=typeof(VizLabelButton))]
        [XmlArrayItemAttribute(Type=typeof(VizContainer))]
        public System.Collections.Generic.List<VizElement>  Elements  { 
            get; 
            set; 
        }


        /// <summary>
        /// XmlSerializer creates every element, including the subclasses, through this
        /// parameterless constructor.
        /// </summary>
        public VizElement()  {
        }
    }

    /// <summary>
    /// Adds no members. Inside an Elements list its class name is the item element name, and that
    /// name is all that separates it from the other kinds.
    /// </summary>
    [XmlRootAttribute(ElementName = "VizElement", Namespace = "")]
    public class VizEditButton : VizElement
    {
    }

    /// <summary>
    /// Same as VizEditButton: no members of its own, told apart only by item element name.
    /// </summary>
    [XmlRootAttribute(ElementName = "VizElement", Namespace = "")]
    public class VizLabelButton : VizElement
    {
    }

    /// <summary>
    /// Also memberless; as a VizElement it carries its own Elements list for nested children.
    /// </summary>
    [XmlRootAttribute(ElementName = "VizElement", Namespace = "")]
    public class VizContainer : VizElement
    {
    }    
}
