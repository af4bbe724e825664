namespace Pelberia.Client
{
    /// <summary>
    /// Routes under the baseball service's base address, for the calls sent through
    /// <see cref="ISynergyClient.Get{T}"/>.
    /// </summary>
    public static class ApiRoutes
    {
        public const string PracticeSessionPlayers = "practice-session-players";
    }
}
