namespace SynergyXR.ContentProcessingModule.Types
{
    /// <summary>
    /// The kinds of content the processing module measures and validates; a metadata file keeps it
    /// so it can be read back as the matching metadata class. The module's older names for the
    /// same kinds are kept as aliases.
    /// </summary>
    public enum ContentType
    {
        None,
        Model,
        Image,
        Video,
        Audio,
        Document,
        Procedure,
        Environment,
        ModelFile = Model,
        SynergyModel3d = Model,
        MODEL = Model,
        ImageFile = Image,
        IMAGE = Image,
        VideoFile = Video,
        VIDEO = Video,
        AUDIO = Audio,
        DocumentFile = Document,
        ProcedureFile = Procedure,
    }
}
