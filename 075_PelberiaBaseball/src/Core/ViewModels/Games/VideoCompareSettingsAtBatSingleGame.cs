/*
 * Mutable set of options for playing or comparing one at-bat's video within a single game.
 * VideoViewModel fills in the compare mode, playlist name and IsInitializedFromPlayer before
 * handing it to the side-by-side player.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

/// <summary>
/// Settings for comparing videos of at-bat single-game.
/// </summary>
public class VideoCompareSettingsAtBatSingleGame
{
    public IReadOnlyAtBatVideoEvent? VideoEvent { get; set; }

    public bool IsPlayerAtBats { get; set; }

    public bool ShowPickoffs { get; set; }

    public VideoCompareMode VideoCompareMode { get; set; }

    public string PlaylistName { get; set; } = "";

    public bool IsInitializedFromPlayer { get; set; }
}
