namespace BelvoTo.ContentSystem
{
    /// <summary>What a viewer is to its space: content placed in it, or (part of) its environment.</summary>
    public enum ViewerCategory
    {
        Permanent,
        Environment,
    }
}
