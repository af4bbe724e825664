namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The backend's addresses as the version check returns them.
    /// </summary>
    public class BackendEndpoints
    {
        public string StorageUrl;
        public string PortalUrl;
        public string IdentityServerUrl;
        public string EntraIdTokenUrl;
        public string EntraIdAuthorizeUrl;
    }
}
