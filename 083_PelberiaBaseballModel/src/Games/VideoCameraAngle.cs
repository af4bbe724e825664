namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Values follow declaration order and may be stored as numbers, so new angles must be
    /// appended. The block from HomeBroadcast onward names per-team feeds, and the angle families
    /// from BroadcastCF onward each have Away and Home variants. AsLogged names no camera position.
    /// </summary>
    public enum VideoCameraAngle
    {
        Unknown,
        Broadcast,
        OtherBroadcast,
        CF,
        LHPOpen,
        RHHOpen,
        RHPOpen,
        LHHOpen,
        HighHome,
        AboveHomePlate,
        LowHome,
        Baserunners,
        Defense,
        Other1BSide,
        Other3BSide,
        Other1,
        Other2,
        Other3,
        HomeBroadcast,
        HomeFeed1,
        HomeFeed2,
        HomeFeed3,
        HomeFeed4,
        HomeFeed5,
        HomeFeed6,
        AwayBroadcast,
        AwayFeed1,
        AwayFeed2,
        AwayFeed3,
        AwayFeed4,
        AwayFeed5,
        AwayFeed6,
        MLBHighHome,
        AsLogged,
        /// <summary>
        /// Each family below repeats as an Away member followed by a Home member.
        /// </summary>
        BroadcastCF,
        BroadcastHomePlate,
        BroadcastAway,
        BroadcastHome,
        OtherBroadcastAway,
        OtherBroadcastHome,
        CFAway,
        CFHome,
        LHPOpenAway,
        LHPOpenHome,
        RHHOpenAway,
        RHHOpenHome,
        RHPOpenAway,
        RHPOpenHome,
        LHHOpenAway,
        LHHOpenHome,
        HighHomeAway,
        HighHomeHome,
        AboveHomePlateAway,
        AboveHomePlateHome,
        LowHomeAway,
        LowHomeHome,
        BaserunnersAway,
        BaserunnersHome,
        DefenseAway,
        DefenseHome,
        Other1BSideAway,
        Other1BSideHome,
        Other3BSideAway,
        Other3BSideHome,
        Other1Away,
        Other1Home,
        Other2Away,
        Other2Home,
        Other3Away,
        Other3Home,
        BroadcastCFAway,
        BroadcastCFHome,
        BroadcastHomePlateAway,
        BroadcastHomePlateHome,

        /// <summary>
        /// Every angle at once; not an angle a video is taken from.
        /// </summary>
        All,
    }
}
