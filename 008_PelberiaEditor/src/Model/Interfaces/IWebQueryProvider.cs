/*
 * Values read from a web query, such as the invite, edit, clip and player ids; only LoadEditUrl
 * can be set.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IWebQueryProvider
{
    string InviteId { get; }
    string EditId { get; }
    string ClipId { get; }
    uint Profile { get; }
    bool IsFullGame { get; }

    string PlayerId { get; }
    string Title { get; }

    string LoadEditUrl { get; set; }
}
