/*
 * Checks whether an edit's sport matches the user profile's default sport, and builds the
 * user-facing text shown when they differ. IsCorrectEditSport gives a three-way answer: null when
 * either side has no sport, so no check is possible and it is logged as allowed; true when the ids
 * match; false when they differ. WrongSportMessage turns the edit's sport id into a display name
 * through GetSportName's fixed id table, so ids missing from that table show as "unknown".
 */
using Serilog;
using Pelberia.Data;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class IUserProfileExtensions
{
    public static bool? IsCorrectEditSport(this IUserProfile userProfile, EditReferenceBase editReferenceBase)
    {
        if (userProfile.DefaultSport?.Id == null)
        {
            Log.Logger.Debug("IsCorrectEditSport [allowed] - user profile has no DefaultSport");

            return null;
        }

        // editReferenceBase may be null; the null-conditional call then yields null, and the check
        // is skipped as allowed.
        var editSportId = editReferenceBase?.TryGetSportId();

        if (editSportId == null)
        {
            Log.Logger.Debug("IsCorrectEditSport [allowed] - edit ref has no sport");
            return null;
        }

        // A plain id equality; a mismatch is logged but still returned to the caller to act on.
        var allow = userProfile.DefaultSport.Id == editSportId;

        if (!allow)
        {
            Log.Logger.Debug("IsCorrectEditSport [not allowed - sport does not match]");
        }

        return allow;
    }

    public static string WrongSportMessage(this IUserProfile userProfile, string editSportId)
    {
        // Falls back to "unknown" when the profile has no default sport.
        var userSport = userProfile.DefaultSport?.Name ?? "unknown";

        var editSport = GetSportName(editSportId);

        return $"This edit cannot be displayed properly due to a sport mismatch. You have sent a {editSport} edit, but the Editor is logged in under {userSport}.{Environment.NewLine}{Environment.NewLine}Please log in as a user matched to the edit's sport you are sending from, and try sending again.";
    }

    /// <summary>
    /// Any id not listed, including null, maps to "unknown"; two different ids both map to
    /// Lacrosse.
    /// </summary>
    public static string GetSportName(string sportId)
        => sportId switch
        {
            "570aaedc46c5d11de0f8c0bc" => "Basketball",
            "570aaedc46c5d11de0f8c0bd" => "Baseball",
            "5e1fac20b57e1521c892accb" => "Softball",
            "570aaedc46c5d11de0f8c0bf" => "Hockey",
            "570aaedc46c5d11de0f8c0be" => "Football",
            "570aaedc46c5d11de0f8c0c0" => "Soccer",
            "570aaedc46c5d11de0f8c0c3" => "Volleyball",
            "570aaedc46c5d11de0f8c0c1" => "Auto Racing",
            "5fd13dc90260ffb7879b7ef8" => "Cornhole",
            "57d6f1425762021398cd3ce4" => "Lacrosse",
            "57d6f1425762021398cd3ce5" => "Lacrosse",
            _ => "unknown"
        };
}
