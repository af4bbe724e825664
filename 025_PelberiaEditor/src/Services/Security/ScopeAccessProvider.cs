/*
 * Answers feature-permission questions for the signed-in user by checking the scope identifiers on
 * the current profile from IUserContext. Most flags go through IsAuthenticatedAndHas, so they are
 * false while signed out. The sport flags look at the profile's default sport instead of scopes.
 * SynergyCloud also needs IOnline to report a connection. Can maps a ScopePermissionType to the
 * matching property. Every value is recomputed on each read and nothing is cached, so profile
 * swaps and connectivity changes show up at once.
 */
using Pelberia.Data;
using System.Linq;
using Pelberia.Data.Web;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix;

namespace Pelberia.Editor.Services.Security;

public class ScopeAccessProvider : IScopeAccessProvider
{
    /// <summary>
    /// Each read goes to User.Current, so the answers follow whichever profile IUserContext holds
    /// right now.
    /// </summary>
    private IUserContext User { get; }
    private IOptionsProvider Options { get; }
    private IOnline Online { get; }

    public bool FrameTracks => IsAuthenticatedAndHas(ScopeIdentifiers.Global.FrameTrack);

    /// <summary>
    /// Unlike the IsAuthenticatedAndHas flags, this reads the scope list with no authentication
    /// check first. It therefore relies on Current and its Scope being set.
    /// </summary>
    public bool CanImportPossessionEventIDs => User.Current.Scope.Contains(ScopeIdentifiers.Editor.ImportPossessionEventIDs);

    public bool NbaContinuousPlay => User.Current.Scope.Contains(ScopeIdentifiers.Editor.NbaFullGameSeemlessPlayback);

    /// <summary>
    /// Access needs the CoachesStation scope, and DisableEditor overrides it: a profile with both
    /// scopes is refused.
    /// </summary>
    public bool CanUseEditor => User.Current.Scope.Contains(ScopeIdentifiers.Global.CoachesStation)
                                && !User.Current.Scope.Contains(ScopeIdentifiers.Global.DisableEditor);

    /// <summary>
    /// This is the gate Can uses for ScopePermissionType.NETEditor. It combines sign-in with the
    /// two-scope rule of CanUseEditor.
    /// </summary>
    public bool IsAuthorized => User.IsAuthenticated && CanUseEditor;

    public bool Tagging => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.Tagging);

    public bool TitleSlides => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.TitleSlides);

    public bool GroupSlides => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.GroupSlides);

    public bool Trimming => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.Trims);

    public bool EditsSharing => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.AbilityToShareEdits);

    public bool ManageSourceEdits => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.ManageSourceEdits);

    /// <summary>
    /// The manage scope implies the read scope. A user holding only ManageSourceEdits still gets
    /// true here.
    /// </summary>
    public bool ReadSourceEdits => User.IsAuthenticated && (User.Current.Scope.Contains(ScopeIdentifiers.Editor.ReadSourceEdits) || User.Current.Scope.Contains(ScopeIdentifiers.Editor.ManageSourceEdits));

    public bool SendToLocalMachine => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SendToLocalMachine);

    public bool ExportPlaylistData => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.ExportPlaylistData);

    /// <summary>
    /// This also depends on live connectivity. Losing the connection turns it false with no change
    /// to the user's scopes.
    /// </summary>
    public bool SynergyCloud => User.IsAuthenticated && User.Current.Scope.Contains(ScopeIdentifiers.Global.SynergyCloud) && Online.IsConnected;

    public bool HighQualityVideo => IsAuthenticatedAndHas(ScopeIdentifiers.Playback.HighQuality);

    public bool SingleClipLoop => IsAuthenticatedAndHas(ScopeIdentifiers.Playback.SingleClipLoop);

    /// <summary>
    /// The four sport flags ignore scopes and test the profile's default sport. That sport is set
    /// by UserContext.UpdateDefaultSport or by profile setup.
    /// </summary>
    public bool Baseball => User.IsAuthenticated && User.Current.DefaultSport.IsBaseball();

    public bool Softball => User.IsAuthenticated && User.Current.DefaultSport.IsSoftball();

    public bool Basketball => User.IsAuthenticated && User.Current.DefaultSport.IsBasketball();

    public bool Hockey => User.IsAuthenticated && User.Current.DefaultSport.IsHockey();

    public bool CustomEditSequencer => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.CustomEditSequencer);

    public bool CustomEditTimeline => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.CustomEditTimeline);

    public bool TeamSourceEditTimeline => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.TeamSourceEditTimeline);

    public bool Matrix => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.Matrix);

    public bool WritableSynergyTimeline =>
        IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SynergySourceEditTimeline);

    public bool ImportVideo => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.ImportVideo);

    public bool SourceManager => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SourceManager);

    public bool SingleFileExport => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SingleFileExport);

    public bool CondensePlayback => IsAuthenticatedAndHas(ScopeIdentifiers.Playback.CondensedPlayback);

    public bool ColumnTextOverlay => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.ColumnTextOverlay);

    public bool TagLinking => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.TagLinking);

    public bool LiveTelestration => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.LiveTelestration);

    public bool ExpressImport => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.ExpressImport);

    public bool LocalCapture => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.LocalCapture);

    public bool SystemTaggingTemplates => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SystemTaggingTemplates);

    public bool VideosPanel => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.VideosPanel);

    /// <summary>
    /// All three scopes must be present. Missing either of the external refresh-token scopes hides
    /// the panel even when CameraPanel itself is granted.
    /// </summary>
    public bool CameraPanel => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.CameraPanel)
                               && IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SacsExternalRefreshTokenExists)
                               && IsAuthenticatedAndHas(ScopeIdentifiers.Editor.SacsExternalRefreshTokenWrite);

    public bool ClipMessaging => IsAuthenticatedAndHas(ScopeIdentifiers.Editor.ClipMessaging);

    /// <summary>
    /// The order of checks matters. A profile holding both the trial scope and a paid scope reports
    /// MaxTrial. A signed-out user, or one with no branding scope, gets the plain Editor level.
    /// </summary>
    public SubscriptionLevel Subscription
    {
        get
        {
            if (!User.IsAuthenticated)
            {
                return SubscriptionLevel.Editor;
            }
            if (User.Current.Scope.Contains(ScopeIdentifiers.Branding.MaxTrial))
            {
                return SubscriptionLevel.MaxTrial;
            }

            // MaxPlus is checked before Max, so a profile holding both reports MaxPlus.
            if (User.Current.Scope.Contains(ScopeIdentifiers.Branding.MaxPlus))
            {
                return SubscriptionLevel.MaxPlus;
            }

            if (User.Current.Scope.Contains(ScopeIdentifiers.Branding.Max))
            {
                return SubscriptionLevel.Max;
            }

            return SubscriptionLevel.Editor;
        }
    }

    public ScopeAccessProvider(IUserContext user, IOptionsProvider optionsProvider, IOnline online)
    {
        User = user;
        Options = optionsProvider;
        Online = online ?? throw new System.ArgumentNullException(nameof(online));
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so the scope list is never touched while signed out.
    /// </summary>
    private bool IsAuthenticatedAndHas(string scopeIdentifier)
    {
        return User.IsAuthenticated && User.Current.Scope.Contains(scopeIdentifier);
    }

    /// <summary>
    /// Unlisted enum values fall to the default arm and are denied. Two names differ from their
    /// properties: NETEditor maps to IsAuthorized and Slides maps to TitleSlides. The sport flags,
    /// Subscription, CanUseEditor and the two unguarded scope checks are only reachable through
    /// their properties.
    /// </summary>
    public bool Can(ScopePermissionType scope)
    {
        return scope switch
        {
            ScopePermissionType.EditsSharing => EditsSharing,
            ScopePermissionType.ManageSourceEdits => ManageSourceEdits,
            ScopePermissionType.ReadSourceEdits => ReadSourceEdits,
            ScopePermissionType.SendToLocalMachine => SendToLocalMachine,
            ScopePermissionType.ExportPlaylistData => ExportPlaylistData,
            ScopePermissionType.FrameTracks => FrameTracks,
            ScopePermissionType.NETEditor => IsAuthorized,
            ScopePermissionType.Slides => TitleSlides,
            ScopePermissionType.GroupSlides => GroupSlides,
            ScopePermissionType.SynergyCloud => SynergyCloud,
            ScopePermissionType.Tagging => Tagging,
            ScopePermissionType.Trimming => Trimming,
            ScopePermissionType.HighQualityVideo => HighQualityVideo,
            ScopePermissionType.SingleClipLoop => SingleClipLoop,
            ScopePermissionType.CustomEditSequencer => CustomEditSequencer,
            ScopePermissionType.CustomEditTimeline => CustomEditTimeline,
            ScopePermissionType.TeamSourceEditTimeline => TeamSourceEditTimeline,
            ScopePermissionType.WritableSynergyTimeline => WritableSynergyTimeline,
            ScopePermissionType.Matrix => Matrix,
            ScopePermissionType.ImportVideo => ImportVideo,
            ScopePermissionType.SourceManager => SourceManager,
            ScopePermissionType.SingleFileExport => SingleFileExport,
            ScopePermissionType.CondensePlayback => CondensePlayback,
            ScopePermissionType.ColumnTextOverlay => ColumnTextOverlay,
            ScopePermissionType.TagLinking => TagLinking,
            ScopePermissionType.LiveTelestration => LiveTelestration,
            ScopePermissionType.ExpressImport => ExpressImport,
            ScopePermissionType.LocalCapture => LocalCapture,
            ScopePermissionType.SystemTaggingTemplates => SystemTaggingTemplates,
            ScopePermissionType.VideosPanel => VideosPanel,
            ScopePermissionType.CameraPanel => CameraPanel,
            ScopePermissionType.ClipMessaging => ClipMessaging,
            _ => false
        };
    }
}
