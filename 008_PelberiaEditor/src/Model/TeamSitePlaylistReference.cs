/*
 * Team site reference that adds a playlist id and its order.
 */
namespace Pelberia.Editor.Model;

public class TeamSitePlaylistReference : TeamSiteReferenceBase
{
    public string? PlaylistId { get; set; }
    public int PlaylistOrder { get; set; }
}
