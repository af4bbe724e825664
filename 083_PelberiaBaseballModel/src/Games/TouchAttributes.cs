namespace Pelberia.Baseball.Model.Games
{
    [Flag]
    public enum TouchAttributes
    {
        None = 0,
        Assist = 1,
        Putout = 1 << 1,
        DoublePutout = 1 << 2,
        TriplePutout = 1 << 3,

        // Named by the data builders of 077.
        Caught = 1 << 4,
        Dropped = 1 << 5,
    }
}
