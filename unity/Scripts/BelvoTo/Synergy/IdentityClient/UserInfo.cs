namespace BelvoTo.Synergy.IdentityClient
{
    /// <summary>
    /// The signed-in user as the backend describes them: the name and the organisations and
    /// workspaces they may use.
    /// </summary>
    public class UserInfo
    {
        public string Username;
        /// <summary>The user's name as the organisation knows them.</summary>
        public string DisplayName;
        public UserAccessResponse UserAccessResponse;
    }
}
