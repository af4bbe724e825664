/*
 * Filter reference for a media title, with an autoplay flag. The edit and clip ids stay null.
 */
namespace Pelberia.Editor.Model;

public class TeamSourceEditFilterReference : EditFilterReference
{
    public string? MediaTitle { get; private set; }
    public bool AutoPlay { get; set; }

    public TeamSourceEditFilterReference(string mediaTitle)
    {
        MediaTitle = mediaTitle;
    }
}
