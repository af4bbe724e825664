/*
 * User lookups on top of the generic read and write commands. Most searches return a PagedResponse
 * with optional skip and take, while single-user lookups by email, username or the current session
 * return a Response. Filters are passed as strings, such as status and ids, or as nullable enums.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    /// <summary>
    /// Users of the security service: lookups by league, team, text, group and identity.
    /// </summary>
    public interface IUsersCommands : IReadWriteCommands<User>
    {
        /// <summary>
        /// status is a plain string here, while GetTeamUsers takes a UserStatus value.
        /// </summary>
        Task<PagedResponse<User>> GetUsersByLeague(string leagueid, string status, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<PagedResponse<User>> GetUsersByTeam(string teamid, string status, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<PagedResponse<User>> GetUsersByText(string searchText, IEnumerable<string> scopes = null, UserType? userType = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<PagedResponse<User>> GetUsersByPermissionGroup(string permissionGroupId, string status, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<PagedResponse<User>> GetLoggers(int? skip = null, int? take = null, bool onlyActive = false, CancellationToken cancellationToken = default);
        Task Update(User user, bool updateScope = false, CancellationToken cancellationToken = default);
        /// <summary>
        /// Looks users up by a numeric uint id rather than by the string ids used elsewhere.
        /// </summary>
        Task<PagedResponse<User>> GetUsersByIid(uint iid, UserType? userType = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// GetMe returns a UserRef and requires a cancellation token; GetMeUser returns the full
        /// User and lets the token default.
        /// </summary>
        Task<Response<UserRef>> GetMe(CancellationToken cancellationToken);
        Task<Response<User>> GetMeUser(CancellationToken cancellationToken = default);
        /// <summary>
        /// In this lookup and in GetAdmins, skip, take and the token have no defaults, unlike the
        /// other paged lookups.
        /// </summary>
        Task<PagedResponse<UserRef>> GetTeamUsers(UserStatus status, int? skip, int? take, CancellationToken cancellationToken);
        Task<PagedResponse<UserRef>> GetAdmins(int? skip, int? take, CancellationToken cancellationToken);
        /// <summary>
        /// includeAlternativeEmail defaults to false, and userType and status default to null.
        /// </summary>
        Task<Response<User>> GetUserByEmail(string email, UserType? userType = null, string status = null, bool includeAlternativeEmail = false, CancellationToken cancellationToken = default);
        Task<Response<User>> GetUserByUsername(string username, UserType? userType = null, string status = null, CancellationToken cancellationToken = default);
        Task<Response<UserLogin>> GetLastLogin(string userId, SynergySite site, CancellationToken cancellationToken = default);
        Task<Response> GenerateTempPassword(string userId, string supportReference, CancellationToken cancellationToken = default);
        Task<Response> RequestPasswordReset(string username, CancellationToken cancellationToken = default);
        /// <summary>
        /// Every filter is optional, defaulting to null or false, so a call with no arguments
        /// passes no filter values.
        /// </summary>
        Task<PagedResponse<User>> SearchUsers(UserType? userType = default, bool? active = default,
            bool? expired = default, string[] teamIds = default, string[] leagueIds = default, string[] scopes = null,
            string queryText = default, int? skip = default, int? take = default,
            bool onlyWithAlternativeEmails = default, string[] loggingGroupIds = default,
            CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes numeric logging group iids, where SearchUsers takes string logging group ids.
        /// </summary>
        Task<PagedResponse<User>> GetLoggersByLoggingGroups(List<uint> loggingGroupIids, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
