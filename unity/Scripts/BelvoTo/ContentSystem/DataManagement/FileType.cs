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
    }
}
