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
        Baseball,

        // Named by the data builders and converters of 077.
        Company,
        Import,
        Others,
        Parent,
        Sync,

        // Named by the baseball data source conversion of 003.
        Toolkit,
        VChat
    }
}
