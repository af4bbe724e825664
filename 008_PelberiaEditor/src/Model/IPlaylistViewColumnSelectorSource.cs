namespace Pelberia.Editor.Model
{
    /// <summary>
    /// An object a playlist grid column reads its value from: the row itself or data attached to it
    /// (such as its sport content).
    /// </summary>
    public interface IPlaylistViewColumnSelectorSource
    {
    }
}
