namespace LanvaLix
{
    /// <summary>
    /// The values are stored by number, so new values go at the end.
    /// </summary>
    public enum Source
    {
        PelberiaIngested,
        PelberiaLogged,
        UserLogged,
        PbP,
        Amalgam,
        Bullpen,

        // Named by the baseball data providers (roster kinds, report sources).
        Official,
        MyTeam,
        Opponent,
        Local,
        Baseball
    }
}
