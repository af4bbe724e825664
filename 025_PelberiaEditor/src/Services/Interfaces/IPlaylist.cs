/*
 * Returns clips for a sequence of possession event ids.
 */
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Interfaces;

public interface IPlaylist
{
    IEnumerable<CustomerClip> GetClips(IEnumerable<uint> possessionEventIds);
}
