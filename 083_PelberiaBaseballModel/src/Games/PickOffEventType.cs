namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// None is the zero default. The other members are alternative outcomes.
    /// </summary>
    public enum PickOffEventType
    {
        None,
        PickOff,
        PickOffAttempt,
        PickOffError,

        // The pickoff moves the multi-game events of 075 read from the stored pickoff kind (fake
        // throw, spin/juke, break-but-stay); each is a pickoff attempt.
        Dik,
        Pick,
        SealOff,
    }
}
