namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The kinds of content a space holds and a viewer shows. The spellings the app's modules use
    /// for the same kind are kept as aliases.
    /// </summary>
    public enum ContentType
    {
        None,
        Null,
        Model,
        ModelExternal,
        Image,
        Video,
        VIDEO360,
        SHARED_MODEL,
        SHARED_VIDEO360,
        Audio,
        Document,
        Procedure,
        Environment,
        Scene,
        Room,
        Portal,
        Measurement,
        EmptyViewer,
        WebBrowser,
        Iot,
        IoTDashboard,
        Note,
        Sketch,
        Whiteboard,
        Equipment,
        AvatarVisual,
        PortableFacilityDescription,
        Screenspace,
        Slide,
        /// <summary>No content kind: a setting that must not pick one.</summary>
        DONT_USE,
        /// <summary>A tree house: content that the object gizmo handles with its smaller gizmo.</summary>
        TREEHOUSE,

        MODEL = Model,
        Model3D = Model,
        Model3d = Model,
        SynergyModel3d = Model,
        Gltf = Model,
        Asset3D = Model,
        _3DObject = Model,
        IMAGE = Image,
        IMAGES = Image,
        PICTURE = Image,
        VIDEO = Video,
        AUDIO = Audio,
        /// <summary>A PDF document: the viewers' and file types' spelling of Document, which the space report and metadata ask for.</summary>
        Pdf = Document,
        PDF = Document,
        /// <summary>The procedure's document: the content list's entry locks a viewer of this kind as a procedure.</summary>
        DOCUMENT = Procedure,
        ProcedureFile = Procedure,
        PORTAL = Portal,
        MEASUREMENT_HANDLE = Measurement,
        Web = WebBrowser,
        IOT_DEVICE = Iot,
    }
}
