namespace BelvoTo.Multiplayer
{
    /// <summary>The app's matchmaker, for code that has no setup script to ask.</summary>
    public static class MatchMakerReference
    {
        public static IMatchMaker Implementation { get; set; }
    }
}
