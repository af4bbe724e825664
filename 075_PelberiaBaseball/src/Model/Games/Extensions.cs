/*
 * Access and export rules on User, plus ordering helpers for video assets and at-bat events. Each
 * permission check returns false for a null user and otherwise decides from the user's role, team
 * id and scope strings, in some checks together with a game's owner, type or league id. The
 * ordering helpers sort assets by game and position, and list an at-bat's events that still have
 * video.
 */
using Humanizer;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using System;

namespace Pelberia.Baseball.Model.Games;
static partial class Extensions
{
    #region Methods
    internal static bool ValidateUserScopes(this User user)
    {
        // The role pattern is matched before &&, so for the three listed roles the check fails
        // when any scope in RequiredUserScopes is missing from the user's scopes; users of any
        // other role always pass.
        if (user.Role is UserRole.ExternalCustomer or UserRole.Limited or UserRole.Full && Pelberia.Helpers.Any(Pelberia.Baseball.DataBuilders.DbConstants.Scopes.RequiredUserScopes.Except(user.Scopes)))
        {
            return false;
        }
        return true;
    }

    internal static bool IsExternalWithBaseballAccess(this User user)
    {
        if (user == null)
        {
            return false;
        }
        else if (user.Role == UserRole.ExternalCustomer)
        {
            // A user whose team has this fixed id gets access without the scope; any other
            // external customer needs the baseball scope, and non-external roles never get access.
            return user.TeamId.Id == "54457deb300969b132fd0c07" ||
                user.Scopes.Contains("external_logger_baseball");
        }
        else
        {
            return false;
        }
    }

    internal static bool IsExternalWithSoftballAccess(this User user)
    {
        if (user == null)
        {
            return false;
        }
        else if (user.Role == UserRole.ExternalCustomer)
        {
            return user.TeamId.Id == "54457deb300969b132fd0c07" ||
                user.Scopes.Contains("external_logger_softball");
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Checks run in order: an owned game, a practice session or the full scope grants access;
    /// next, the own-team scope with a matching team; last, one scope per known league id. Own-team
    /// users whose team did not play fall through to the league checks rather than being refused.
    /// </summary>
    internal static bool HasTrackManAccess(this User? user, IReadOnlyGame? game)
    {
        if (user is null || game is null)
            return false;

        // normal trackman access
        if (!game.Owner.IsEmpty || game.AggregateRootType == AggregateRootType.PracticeSession || user.Scopes.Contains("trackman:full"))
            return true;

        // community trackman access
        #region Own team's games
        if (user.Scopes.Contains("trackman:own-team"))
        {
            var userTeamId = user.TeamId;
            
            if (userTeamId == game.AwayTeam?.Team.Id || userTeamId == game.HomeTeam.Team.Id)
                return true;
        }
        #endregion

        // Each of these four league ids is paired with exactly one scope, and games in any other
        // league are refused.
        if (game.Season.League.Id.Id == "58248a3d35be47a927412839")
        {
            return user.Scopes.Contains("trackman:baseball:college");
        }
        else if (game.Season.League.Id.Id == "5c93e4d24b8b5729246d91b9")
        {
            return user.Scopes.Contains("trackman:baseball:junior-college");
        }
        else if (game.Season.League.Id.Id == "5ef20fa9525f4edad14ff652")
        {
            return user.Scopes.Contains("trackman:softball:college-softball");
        }
        else if (game.Season.League.Id.Id == "6000a772c2793f6174962088")
        {
            return user.Scopes.Contains("trackman:softball:junior-college");
        }
        else
        {
            return false;
        }
    }

    public static IEnumerable<VideoAsset> SortByGameAndOrderInGame(this IEnumerable<VideoAsset> pitches)
    {
        // Newest game first: assets with a null game have null keys, which sort as smallest and so
        // come last on the descending date. Ties go by doubleheader number (0 when there is no
        // game), then game id, then Parent.
        return pitches.OrderByDescending(x => x.Game?.Date).ThenBy(x => x.Game?.DoubleHeader ?? 0)
                .ThenBy(x => x.Game?.Id).ThenBy(x => x.Parent);
    }

    public static IEnumerable<IReadOnlyAtBatVideoEvent> GetAtBatEvents(this IReadOnlyAtBat atBat)
    {
        if (atBat is MultiGameAtBat multiGameAtBat)
        {
            // Keeps events whose assets still have at least one entry after RemoveNoVideoAssets,
            // cast to pitch events and ordered by AtBatEventIndex.
            return multiGameAtBat.Events.Where(v => v.Assets.RemoveNoVideoAssets().Item1.Any()).Cast<IReadOnlyPitchEvent>().OrderBy(e => e.AtBatEventIndex);
        }
        else if (atBat is AtBat singleGameAtBat)
        {
            // Single-game events must also have a registered pitch event view model.
            return singleGameAtBat.Events.OfType<IReadOnlyAtBatVideoEvent>()
                .Where(Core.ViewModels.Games.PitchEventViewModelFactory.IsViewModelRegistered)
                .Where(v => v.Assets.RemoveNoVideoAssets().Item1.Any()).OrderBy(e => e.AtBatEventIndex);
        }
        return Enumerable.Empty<IReadOnlyPitchEvent>();
    }

    public static bool HasSharedAccess(this User? user) => user != null ? user.Role == UserRole.ExternalCustomer && user.Scopes.Contains("External_Team_Logger_Shared") : false;

    public static bool CanExportDataFromMultiGame(this User? user)
    {
        if (user is null) return false;
        // Either the multi-game scope or the combined multi-and-single-game scope is enough.
        return user.Scopes.Contains("Client_App_Data_File_Export_Multi_Game") || user.Scopes.Contains("Client_App_Data_File_Export_Multi_Game_Single_Game");
    }

    public static bool CanExportDataFromSingleGame(this User? user)
    {
        if (user is null) return false;
        return user.Scopes.Contains("Client_App_Data_File_Export_Single_Game") || user.Scopes.Contains("Client_App_Data_File_Export_Multi_Game_Single_Game");
    }

    public static bool CanExportPitchComOwnData(this User? user, string? userTeamId = null)
    {
        if (user is null) return false;
        bool hasScope = user.Scopes.Contains("PitchCom_Export_Own_Data");

        // With no team id only the scope counts; with one, the user's team must also match.
        return userTeamId != null ? user.TeamId == userTeamId && hasScope : hasScope;
    }

    public static bool CanExportPitchComData(this User? user, string leagueId, string teamId, bool requireTeamMatchForOwnData)
    {
        if (user is null) return false;

        bool isCollege = leagueId == "58248a3d35be47a927412839" || leagueId == "5c93e4d24b8b5729246d91b9";
        bool isArizonaFallLeague = leagueId == "6356d681eb15900bae63aa97";

        // League-wide scopes are checked first and ignore the team. For example, a user with
        // PitchCom_Export_College_Baseball exporting in either isCollege id gets true whatever
        // teamId is.
        if (isCollege && user.Scopes.Contains("PitchCom_Export_College_Baseball"))
        {
            return true;
        }

        if (isArizonaFallLeague && user.Scopes.Contains("pitchcom:arizona-fall-league"))
        {
            return true;
        }

        if (!user.Scopes.Contains("PitchCom_Export_Own_Data"))
        {
            return false;
        }


        // Otherwise the own-data scope is required, and the team must match only when
        // requireTeamMatchForOwnData is true; for example, own-data scope, flag true and a
        // different team give false.
        return !requireTeamMatchForOwnData || user.TeamId == teamId;
    }



    #endregion
}
