namespace BelvoTo.ContentSystem.UI
{
    /// <summary>UI that belongs to a piece of content (its menus and panels), so pointing at it is not pointing past the content.</summary>
    public interface IContentUI
    {
    }
}
