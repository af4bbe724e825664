namespace LanvaLix.Baseball
{
    /// <summary>
    /// Bluff, Lob and Snap (14 to 16) share their names with PickoffAttemptThrowType, but their
    /// numbers differ (1 to 3 there). Convert between the two by name, not by number.
    /// </summary>
    public enum ThrowType
    {
        Unknown = 0,
        Set = 1,
        OnTheRun = 2,
        AcrossBody = 3,
        FromOneKnee = 4,
        UnderhandToss = 5,
        DpPivot = 6,
        TakeOut = 7,
        OverhandToss = 8,
        CrowHop = 9,
        Other = 10,
        Toss = 11,
        JumpOrOffBalance = 12,
        FromTheGround = 13,
        Bluff = 14,
        Lob = 15,
        Snap = 16
    }
}
