namespace BelvoTo.ContentSystem.DataManagement
{
    /// <summary>The app's own file kinds, by the extension their files carry.</summary>
    public enum FileType
    {
        SynergyProcedure,
        Procedure = SynergyProcedure,
        ContentSpace,
        Metadata,
        Thumbnail,
        /// <summary>The built-in viewers that show no workspace file.</summary>
        WebBrowser,
        Text,
        Empty,
        Measurement,
    }
}
