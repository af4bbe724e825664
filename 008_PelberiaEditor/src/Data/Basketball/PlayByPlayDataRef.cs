/*
 * Holds one play-by-play entry: a side flag, an enabled flag, home and away scores, up to two
 * players with their numbers as text, and a description.
 */
using LanvaLix.Sport;

namespace Pelberia.Editor.Data.Basketball;

public class PlayByPlayDataRef
{
    public bool IsHome { get; set; }

    public bool IsEnabled { get; set; }

    public uint HomeScore { get; set; }

    public uint AwayScore { get; set; }

    public PlayerRef PrimaryPlayer { get; set; }

    public string PrimaryPlayerNumber { get; set; }

    public PlayerRef SecondaryPlayer { get; set; }

    public string SecondaryPlayerNumber { get; set; }

    public string Description { get; set; }
}
