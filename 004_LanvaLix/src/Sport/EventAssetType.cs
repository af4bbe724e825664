namespace LanvaLix.Sport
{
    public enum EventAssetType
    {
        /// <summary>
        /// The trailing comments give what each value covers.
        /// </summary>
        UntilNextEvent  = 0,    // Default. Asset from previous event until next event or until the end of game.
        EventOnly       = 1,    // Only marked event
        Replay          = 2,
        Standard        = 3,
        Extended        = 4,
        Ondeck          = 5,
        EventRendering  = 6,    // Rendered span of the event itself
        MAIN            = 7,    // The one timing of an imported event
        ActionClip      = 8     // A clip cut around an action on capture
    }

}
