namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// A player's position on the field or in the lineup. The nine fielding positions carry their
    /// scorebook numbers (1 to 9), which are also their stored ids; the other names of a position
    /// (FirstBase, LeftFielder, ...) are the same value.
    /// </summary>
    public enum FieldPosition
    {
        None = -1,
        Unknown = 0,
        Pitcher = 1,
        Catcher = 2,
        FirstBaseman = 3,
        SecondBaseman = 4,
        ThirdBaseman = 5,
        ShortStop = 6,
        LeftField = 7,
        CenterField = 8,
        RightField = 9,
        DesignatedHitter = 10,
        DesignatedPlayer = 11,
        ExtraHitter = 12,
        ExtraPlayer = 13,
        Flex = 14,
        PinchHitter = 15,
        PinchRunner = 16,
        CourtesyRunner = 17,
        PitcherOrDesignatedHitter = 18,

        FirstBase = FirstBaseman,
        SecondBase = SecondBaseman,
        ThirdBase = ThirdBaseman,
        LeftFielder = LeftField,
        CenterFielder = CenterField,
        RightFielder = RightField,
        SoftballPinchHitter = PinchHitter,
        GenericPinchRunner = PinchRunner,
    }
}
