/*
 * Fills a credential object either from the first row of a query result table or from a Customer
 * object, and marks it authenticated. The table path parses the ID columns from text and rejects
 * the row when the customer, team or league ID is zero. It then sets the fields, derives the
 * film-exchange flags from the invite list, and calls MapScopes and MapSports, which read the same
 * first row and rebuild the Scopes and Sports collections. Several flags are set to the same fixed
 * values on both paths.
 */
using CalsaNix;
using CalsaNix.VideoExpress;
using Pelberia.Video.Express.Models;
using System;
using System.Globalization;
using System.Linq;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class CredentialMapper
    {
        /// <summary>
        /// Returns false before writing anything to the target, so on false the target is
        /// unchanged.
        /// </summary>
        public static bool Map(MDataTable source, PelberiaVideoExpressCredential target)
        {
            if (source == null || source.Rows.Count == 0)
                return false;

            // A missing or non-numeric value leaves the variable at 0, e.g. "12a" gives 0.
            // NumberStyles.Number accepts group separators, so "1,234" parses as 1234.
            int.TryParse(source.Rows[0].GetString("iCustomerID"), NumberStyles.Number, CultureInfo.InvariantCulture, out var customerID);
            int.TryParse(source.Rows[0].GetString("iTeamID"), NumberStyles.Number, CultureInfo.InvariantCulture, out var teamID);
            int.TryParse(source.Rows[0].GetString("iLeagueID"), NumberStyles.Number, CultureInfo.InvariantCulture, out var leagueID);
            int.TryParse(source.Rows[0].GetString("iSportTypeID"), NumberStyles.Number, CultureInfo.InvariantCulture, out var sportID);
            int.TryParse(source.Rows[0].GetString("iUserType"), NumberStyles.Number, CultureInfo.InvariantCulture, out var userType);

            // Zero covers both a parse failure and a literal 0. Sport and user type are not
            // checked here and may still be 0.
            if (customerID == 0 || teamID == 0 || leagueID == 0)
                return false;

            // The email column is optional: without it, UserName keeps whatever the target already
            // held.
            if (source.Columns.TryGetColumnIndex("strCustomerEmail", out _))
                target.UserName = source.Rows[0].GetString("strCustomerEmail");
            target.UserID = source.Rows[0].GetString("strUserID");
            target.CustomerID = customerID;
            target.CustomerTeamID = teamID;
            target.CustomerLeagueID = leagueID;
            target.SportID = sportID;
            // External means user type 1, except for team ID 17149, which is never treated as
            // external.
            target.IsExternalCustomer = userType == 1 && teamID != 17149;
            target.IsAuthenticated = true;
            target.PermissionGroupID = source.Rows[0].GetInt("iPermissionGroupID");
            // The comparison is exact and case-sensitive: only "True" grants the permission, while
            // "true" or "1" do not.
            target.HQDownloadPermission = source.Rows[0].GetString("bHQDownloadPermission") == "True";
            // Empty pieces are dropped, so "12,,34," gives [12, 34]. A non-numeric piece makes
            // uint.Parse throw after the earlier fields have already been written.
            target.FilmExchangeInviteIDs = source.Rows[0].GetString("iFilmExchangeInviteIDs")
                .Split(',')
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(x => uint.Parse(x, CultureInfo.InvariantCulture))
                .ToArray();
            target.LiveDownloads = true;
            target.VEHighQualityUploads = false;
            target.Pelberia360Permission = false;
            // This reads FilmExchangeInviteIDs, so it must stay after that assignment. Any invite
            // ID turns the permission off, whatever the column says.
            target.FilmExchangePermission = !target.FilmExchangeInviteIDs.Any() && source.Rows[0].GetString("bFilmExchangeInvitePermissions") == "True";
            target.FilmExchangeGameSelectionPermission = true;
            target.FilmExchangeAnyGameSelectionPermission = false;
            target.NonGameUploads = !target.FilmExchangeInviteIDs.Any();
            // Only the exact text "False" clears these two flags; "false" or an empty string
            // leaves them true.
            target.FilmExchangeAllGames = source.Rows[0].GetString("bFilmExchangeAllGames") != "False"; // default true
            target.FilmExchangeDownload = source.Rows[0].GetString("bFilmExchangeDownload") != "False"; // default true
            // A missing or null column resets MaxCameraAngles to null rather than leaving the old
            // value.
            if (source.Rows[0].TryGetField("iMaxCameraAngles", out var maxAngles) && maxAngles != null)
                target.MaxCameraAngles = Convert.ToInt32(maxAngles);
            else
                target.MaxCameraAngles = null;
            // Both helpers index Rows[0], which the row-count check guarantees exists, and
            // MapSports reads target.SportID set above.
            MapScopes(source, target);
            MapSports(source, target);

            return true;
        }

        private static void MapScopes(MDataTable source, PelberiaVideoExpressCredential target)
        {
            target.Scopes.Clear();
            if (source.Rows[0].TryGetField("strScopes", out var scopes) && scopes != null)
            {
                // Commas and semicolons both separate entries, and each entry is trimmed, so
                // "read; write,," gives "read" and "write".
                var list = scopes.ToString().Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var s in list)
                    target.Scopes.Add(s.Trim());
            }
            else if (source.Rows[0].TryGetField("bAdmin", out var isAdmin) && isAdmin != null && Convert.ToBoolean(isAdmin))
            {
                // This is reached only when strScopes is absent or null. A present but empty
                // strScopes yields no scopes and bAdmin is not checked.
                target.Scopes.Add("videoexpress_admin");
            }
        }

        private static void MapSports(MDataTable source, PelberiaVideoExpressCredential target)
        {
            // The primary sport is cast from SportID without a defined-value check, so it is added
            // first even when SportID is 0.
            target.Sports.Clear();
            // Default: primary sport from SportID
            target.Sports.Add((Sport)target.SportID);

            if (source.Rows[0].TryGetField("strSports", out var sportsValue) && sportsValue != null)
            {
                var sportList = sportsValue.ToString().Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var s in sportList)
                {
                    // Only entries that parse and name a defined Sport are added. Nothing here
                    // skips a value already present, such as the primary sport listed again.
                    if (int.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var sportId) && Enum.IsDefined(typeof(Sport), sportId))
                        target.Sports.Add((Sport)sportId);
                }
            }
        }

        /// <summary>
        /// Unlike the table overload, this returns nothing, does no ID check and copies
        /// FilmExchangePermission as given rather than deriving it from the invites.
        /// </summary>
        public static void Map(Customer source, PelberiaVideoExpressCredential target)
        {
            // A null source or target is ignored silently.
            if (source == null || target == null)
                return;

            target.IsAuthenticated = true;
            target.UserName = source.CustomerEMail;
            target.UserID = source.UserId;
            target.CustomerID = (int)source.CustomerId;
            target.CustomerTeamID = (int)source.CustomerTeamId;
            target.CustomerLeagueID = (int)source.CustomerLeagueId;
            target.SportID = (int)source.SportId;
            target.IsExternalCustomer = source.IsExternalCustomer;
            target.PermissionGroupID = (int)source.PermissionGroupId;
            target.HQDownloadPermission = source.HQDownloadPermission;
            target.FilmExchangeInviteIDs = source.FilmExchangeInvites.ToArray();
            target.LiveDownloads = true;
            target.VEHighQualityUploads = false;
            target.Pelberia360Permission = false;
            target.FilmExchangePermission = source.FilmExchangePermission;
            target.FilmExchangeGameSelectionPermission = true;
            target.FilmExchangeAnyGameSelectionPermission = false;
            target.NonGameUploads = !target.FilmExchangeInviteIDs.Any();
            target.FilmExchangeAllGames = source.FilmExchangeAllGames;
            target.FilmExchangeDownload = source.FilmExchangeDownload;
            target.MaxCameraAngles = source.MaxCameraAngles;
            target.Scopes.Clear();
            // A null Scopes or Sports list leaves the matching target collection empty after its
            // Clear.
            source.Scopes?.ForEach(x => target.Scopes.Add(x));
            target.Sports.Clear();
            // The primary SportID is not added first here; only listed sports whose integer value
            // is defined in Sport are kept.
            source.Sports?.ForEach(sportId =>
            {
                if (Enum.IsDefined(typeof(Sport), (int)sportId))
                    target.Sports.Add((Sport)(int)sportId);
            });
        }
    }
}
