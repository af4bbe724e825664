/*
 * Client for the user collection under the security base address. It inherits generic read and
 * write from ReadWriteCommands rooted at UrlPath and adds lookups, searches and account actions.
 * Every method builds a URL with the injected IUriBuilder, sends one request through IWebApiClient
 * and returns that call's task without awaiting it. Filters travel either as path segments passed
 * to Create together with skip and take, or as query parameters appended afterwards, where
 * optional values are added only when given.
 */
using Pelberia.Api.Commands.Security;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Security;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Security
{
    public class UsersCommands : ReadWriteCommands<User>, IUsersCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public UsersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Expression-bodied, so SecurityBaseAddress is read on each access and every method below
        /// is rooted at the users collection.
        /// </summary>
        protected override string UrlPath => settings.SecurityBaseAddress + "/users";        

        /// <summary>
        /// Passes "league", leagueid, "status" and status as path segments after UrlPath, with skip
        /// and take given to the same Create overload rather than appended as query parameters.
        /// GetUsersByTeam and GetUsersByPermissionGroup follow the same shape with their own first
        /// segment.
        /// </summary>
        public Task<PagedResponse<User>> GetUsersByLeague(string leagueid, string status, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return webApiClient.Get<PagedResponse<User>>(
                uriBuilder.Create(UrlPath, new[] { "league", leagueid, "status", status }, skip, take), cancellationToken);
        }

        public Task<PagedResponse<User>> GetUsersByTeam(string teamid, string status, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return webApiClient.Get<PagedResponse<User>>(
                uriBuilder.Create(UrlPath, new[] { "team", teamid, "status", status }, skip, take), cancellationToken);
        }

        /// <summary>
        /// The search text travels as a path segment after "search". userType and scopes are
        /// appended as query parameters named by nameof, so the keys are "userType" and "scopes".
        /// Scopes are comma-joined, so ["a","b"] gives "a,b". An empty sequence still sends the key
        /// with an empty value; only null omits it.
        /// </summary>
        public Task<PagedResponse<User>> GetUsersByText(string searchText, IEnumerable<string> scopes = null, UserType? userType = null, 
            int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, new[] { "search", searchText }, skip, take);
            if (userType != null)
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(userType), userType.ToString()));
            }
            if (scopes != null)
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(scopes), string.Join(",", scopes)));
            }
            return webApiClient.Get<PagedResponse<User>>(url, cancellationToken);
        }

        public Task<PagedResponse<User>> GetUsersByPermissionGroup(string permissionGroupId, string status, int? skip = null, int? take = null,
                                                                   CancellationToken cancellationToken = default(CancellationToken))
        {
            return webApiClient.Get<PagedResponse<User>>(
                uriBuilder.Create(UrlPath, new[] { "permissiongroup", permissionGroupId, "status", status }, skip, take), cancellationToken);
        }

        /// <summary>
        /// onlyActive is sent only when true, as the literal "true"; false leaves the query
        /// untouched rather than sending false.
        /// </summary>
        public Task<PagedResponse<User>> GetLoggers(int? skip = null, int? take = null, bool onlyActive = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, new[] { "loggers" }, skip, take);
            if (onlyActive) url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("onlyActive", "true"));
            return webApiClient.Get<PagedResponse<User>>(url, cancellationToken);
        }

        /// <summary>
        /// Uses UrlPath with no extra segments and always adds updatescope. Its value comes from
        /// bool.ToString, so it is "True" or "False" with a capital letter. The user goes as the
        /// PUT body.
        /// </summary>
        public Task Update(User user, bool updateScope = false, CancellationToken cancellationToken = default(CancellationToken))
        {            
            var url = uriBuilder.Create(UrlPath);
            var updateScopeQuery = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("updatescope", updateScope.ToString()));
            return webApiClient.Put<User>(updateScopeQuery, user, cancellationToken);
        }


        /// <summary>
        /// The iid is the only path segment, with paging in the same Create call and userType
        /// appended only when it is given.
        /// </summary>
        public Task<PagedResponse<User>> GetUsersByIid(uint iid, UserType? userType = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, new[] { iid.ToString() }, skip, take);
            if (userType != null)
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(userType), userType.ToString()));
            }
            return webApiClient.Get<PagedResponse<User>>(url, cancellationToken);
        }

        /// <summary>
        /// The "Me" segment returns the lighter UserRef, while GetMeUser below uses "GetMe" and
        /// returns the full User. The two differ only in segment and result type.
        /// </summary>
        public Task<Response<UserRef>> GetMe(CancellationToken cancellationToken)
        {
            var url = uriBuilder.Create(UrlPath, "Me");
            return webApiClient.Get<Response<UserRef>>(url, cancellationToken);
        }
        public Task<Response<User>> GetMeUser(CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, "GetMe");
            return webApiClient.Get<Response<User>>(url, cancellationToken);
        }

        public Task<PagedResponse<UserRef>> GetTeamUsers(UserStatus status, int? skip, int? take, CancellationToken cancellationToken)
        {
            var url = uriBuilder.Create(UrlPath, new[] { "TeamUsers", "status", status.ToString() }, skip, take);
            return webApiClient.Get<PagedResponse<UserRef>>(url, cancellationToken);
        }

        public Task<PagedResponse<UserRef>> GetAdmins(int? skip, int? take, CancellationToken cancellationToken)
        {
            var url = uriBuilder.Create(UrlPath, new[] { "admins" }, skip, take);
            return webApiClient.Get<PagedResponse<UserRef>>(url, cancellationToken);
        }

        /// <summary>
        /// Email and includeAlternativeEmail are always sent, the flag as "True" or "False".
        /// userType is added only when it has a value, and status only when non-empty. Keys come
        /// from nameof, so they match the parameter names exactly.
        /// </summary>
        public Task<Response<User>> GetUserByEmail(string email, UserType? userType = null, string status = null, bool includeAlternativeEmail = false, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, "email");
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(email), email));
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(includeAlternativeEmail), includeAlternativeEmail.ToString()));
            if (userType != null)
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(userType), userType.Value.ToString()));
            }
            if (!string.IsNullOrEmpty(status))
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(status), status));
            }
            return webApiClient.Get<Response<User>>(url, cancellationToken);
        }

        /// <summary>
        /// Same shape as GetUserByEmail without the alternative-email flag: username is always
        /// sent, and userType and status only when given.
        /// </summary>
        public Task<Response<User>> GetUserByUsername(string username, UserType? userType = null, string status = null, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, "username");
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(username), username));
            if (userType != null)
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(userType), userType.Value.ToString()));
            }
            if (!string.IsNullOrEmpty(status))
            {
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(status), status));
            }
            return webApiClient.Get<Response<User>>(url, cancellationToken);
        }

        /// <summary>
        /// The userId sits between UrlPath and "last-login" as a path segment, while the site enum
        /// is sent by name as the "site" query parameter.
        /// </summary>
        public Task<Response<UserLogin>> GetLastLogin(string userId, SynergySite site, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, userId, "last-login");
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(site), site.ToString()));
            return webApiClient.Get<Response<UserLogin>>(url, cancellationToken);
        }

        /// <summary>
        /// userId and supportReference are appended as query parameters in one call, and the
        /// request is a GET.
        /// </summary>
        public Task<Response> GenerateTempPassword(string userId, string supportReference, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, "temppassword");
            url = uriBuilder.AppendQueryParameters(url,
                new KeyValuePair<string, string>(nameof(userId), userId),
                new KeyValuePair<string, string>(nameof(supportReference), supportReference));

            return webApiClient.Get<Response>(url, cancellationToken);
        }

        /// <summary>
        /// The username goes in the query string and the POST body is an empty string, so all input
        /// is carried in the URL.
        /// </summary>
        public Task<Response> RequestPasswordReset(string username, CancellationToken cancellationToken = default)
        {            
            var url = uriBuilder.Create(UrlPath, "forgotpassword");
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>(nameof(username), username));
            return webApiClient.Post<Response>(url, string.Empty, cancellationToken);                
        }

        /// <summary>
        /// Every filter is optional. Scalar filters and paging go into the list even when null, and
        /// the final Where drops each pair whose value is null, so only supplied values reach the
        /// query. Here skip and take are plain query keys rather than a paging helper.
        /// </summary>
        public Task<PagedResponse<User>> SearchUsers(UserType? userType = default, bool? active = default,
            bool? expired = default, string[] teamIds = default, string[] leagueIds = default, string[] scopes = null,
            string queryText = default, int? skip = default, int? take = default, 
            bool onlyWithAlternativeEmails = default(bool), string[] loggingGroupIds = default,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var queryParams = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("type", userType?.ToString()),
                new KeyValuePair<string, string>("active", active?.ToString()),
                new KeyValuePair<string, string>("expired", expired?.ToString()),
            };

            // Each array becomes indexed keys, so teamIds ["t1","t2"] gives teamIds[0]=t1 and
            // teamIds[1]=t2. A null array adds nothing, and a null element is later removed by the
            // Where.
            if (teamIds is object)
            {
                var i = 0;
                foreach (var teamId in teamIds)
                {
                    queryParams.Add(new KeyValuePair<string, string>($"teamIds[{i++}]", teamId));
                }
            }

            if (leagueIds is object)
            {
                var i = 0;
                foreach (var leagueId in leagueIds)
                {
                    queryParams.Add(new KeyValuePair<string, string>($"leagueIds[{i++}]", leagueId));
                }
            }

            if (loggingGroupIds is object)
            {
                var i = 0;
                foreach (var loggingGroupId in loggingGroupIds)
                {
                    queryParams.Add(new KeyValuePair<string, string>($"loggingGroupIds[{i++}]", loggingGroupId));
                }
            }

            // Unlike GetUsersByText, scopes are sent as indexed keys rather than as one
            // comma-joined value.
            if (scopes != null)
            {
                var i = 0;
                foreach (var scope in scopes)
                {
                    queryParams.Add(new KeyValuePair<string, string>($"scopes[{i++}]", scope));
                }
            }

            queryParams.Add(new KeyValuePair<string, string>("query", queryText));
            queryParams.Add(new KeyValuePair<string, string>("skip", skip?.ToString()));
            queryParams.Add(new KeyValuePair<string, string>("take", take?.ToString()));

            // Create builds the search URL, and the remaining pairs are passed in list order to a
            // single append call.
            var url = uriBuilder.AppendQueryParameters(uriBuilder.Create(UrlPath, "search"), queryParams.Where(x => x.Value is object).ToArray());
            return webApiClient.Get<PagedResponse<User>>(url, cancellationToken);
        }

        /// <summary>
        /// Each iid becomes a key named loggingGroups[i], so [7, 9] gives loggingGroups[0]=7 and
        /// loggingGroups[1]=9; a null list adds none. A null skip or take is removed by the Where
        /// before appending, so with neither set the append call receives an empty set.
        /// </summary>
        public Task<PagedResponse<User>> GetLoggersByLoggingGroups(List<uint> loggingGroupIids, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            var queryParams = new List<KeyValuePair<string, string>>();

            if (loggingGroupIids != null)
            {
                var indexLoggingGroupIids = 0;
                foreach (var loggingGroupId in loggingGroupIids)
                {
                    queryParams.Add(new KeyValuePair<string, string>($"loggingGroups[{indexLoggingGroupIids++}]", loggingGroupId.ToString()));
                }
            }

            queryParams.Add(new KeyValuePair<string, string>("skip", skip?.ToString()));
            queryParams.Add(new KeyValuePair<string, string>("take", take?.ToString()));

            var url = uriBuilder.AppendQueryParameters(uriBuilder.Create(UrlPath, "loggers-by-logging-groups"), queryParams.Where(x => x.Value is object).ToArray());

            return webApiClient.Get<PagedResponse<User>>(url, cancellationToken);
        }

    }
}
