namespace Pelberia.Baseball.Model.DatePanel;
public enum ZoneAvg
{
    /// <summary>
    /// Nothing selected.
    /// </summary>
    None = 0,
    InZone = 1,
    OutOfZone,
    /// <summary>
    /// The stat members use 11, 22 and 33, kept apart from the zone values 1 and 2.
    /// </summary>
    Avg = 11,
    Slg = 22,
    Babip = 33,

    /// <summary>
    /// Names the ball-in-play and plate-discipline reports use: Zone/Strike are the in-zone choice and
    /// ChaseZone/Ball the out-of-zone one; the pitch-outcome choices follow the stat members.
    /// </summary>
    Zone = InZone,
    ChaseZone = OutOfZone,
    Strike = InZone,
    Ball = OutOfZone,
    SlgZone = 44,
    All = 55,
    Called = 66,
    Swing = 77,
    Contact = 88,

    /// <summary>
    /// A row of differences from the zone's figures (named by the ball-in-play report, 075).
    /// </summary>
    Diff = 99,
}
