using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelberia.Api.Commands.Security;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Client.Web.Security
{
    /// <summary>
    /// Gets the standard read and write operations from the base class, pointed at the
    /// permissiongroups route.
    /// </summary>
    public class PermissionGroupsCommands : ReadWriteCommands<PermissionGroup>, IPermissionGroupsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        #region Properties

        /// <inheritdoc />
        protected override string UrlPath => settings.SecurityBaseAddress + "/permissiongroups";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionGroupsCommands"/> class.
        /// </summary>
        public PermissionGroupsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) 
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Check access to the PermissionGroups, that belongs to the user.
        /// </summary>
        /// <param name="groupIds">The group ids.</param>
        /// <returns></returns>
        /// <utmdoc functionType="get" name="Check Access">This command checks a specified PermissionGroups belongs to the user.</utmdoc>
        public System.Threading.Tasks.Task<Response<List<PermissionAccess>>> CheckAccess(string[] groupIds)
        {
            // Route: {UrlPath}/access.
            var uri = uriBuilder.Create(UrlPath, "access");

            var queryParams = new List<KeyValuePair<string, string>>();
            // Each id is given an indexed key, groupIds[0], groupIds[1] and so on, so the server
            // binds them as an array. A null groupIds throws here.
            queryParams.AddRange(groupIds.Select((g, i) => new KeyValuePair<string,string>(string.Format("groupIds[{0}]", i), g)));

            uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());

            // No token is taken, so this request cannot be cancelled by the caller.
            return webApiClient.Get<Response<List<PermissionAccess>>>(uri, CancellationToken.None);
        }

        /// <summary>
        /// Get PermissionGroups for specific group type
        /// </summary>
        /// <param name="type">Group type</param>
        /// <param name="skip">Index of the first element of a sequence</param>
        /// <param name="take">Number of the elements</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Stránkovaná odpověď s PermissionGroups</returns>
        /// <utmdoc functionType="get" name="Get By Type">This method is used for getting a collection of PermissionGroups by specific group type.</utmdoc>
        public System.Threading.Tasks.Task<PagedResponse<PermissionGroup>> GetByType(PermissionGroupType type, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The enum is sent by name, not by number, so renaming a PermissionGroupType member
            // would change the route.
            return webApiClient.Get<PagedResponse<PermissionGroup>>(uriBuilder.Create(UrlPath, new[] { "grouptype", type.ToString() }, skip, take), cancellationToken);
        }

        /// <summary>
        /// Update PermissionGroup with its user scopes
        /// </summary>
        /// <param name="permissionGroup">Permission group. UserScopes can be null if no changes are required</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="ApiException">When command failed</exception>
        /// <utmdoc functionType="put" name="Update With User Scopes">This command updates the PermissionGroup with its user scopes.</utmdoc>
        public System.Threading.Tasks.Task UpdateWithUserScopes(PermissionGroup permissionGroup, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "updatescope");

            // Sent to {UrlPath}/updatescope rather than the base update route.
            return webApiClient.Put(uri, permissionGroup, cancellationToken);
        }

        #endregion
    }
}
