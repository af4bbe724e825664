using BelvoTo.InternalBackend;

namespace BelvoTo.Synergy.IdentityClient
{
    public class UserAccessResponse
    {
        public OrganizationAccess[] organizationAccess;
        /// <summary>
        /// The account may not change its password or profile here.
        /// </summary>
        public bool EditLocked;
    }
}
