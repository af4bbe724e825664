namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// None is the default, used before the half is known.
    /// </summary>
    public enum InningHalfKind
    {
        None,
        Top,
        Bottom,

        // Named by the baseball app's converters (087).
        End,
    }
}
