namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// A user's role in a workspace.
    /// </summary>
    public enum SynergyRole
    {
        None,
        Guest,
        Member,
        Facilitator,
        Admin,
    }
}
