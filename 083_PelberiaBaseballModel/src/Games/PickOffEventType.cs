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
        PickOffError
    }
}
