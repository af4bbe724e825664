/*
 * Exposes read-only permission flags, one per feature or sport, along with the subscription level
 * and a general Can check by ScopePermissionType. Callers can only read answers through this
 * interface and cannot change anything. The named flags suit checks that are fixed when the code
 * is written, while Can takes the permission as a value, so the permission to check can be chosen
 * at run time. Flags are grouped loosely: general feature rights come first, then slides, then
 * sports, then further feature and panel rights.
 */
using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.Model.Services.Interfaces;

public interface IScopeAccessProvider
{
    #region Properties

    bool Tagging { get; }
    bool Trimming { get; }
    bool EditsSharing { get; }
    bool ManageSourceEdits { get; }
    bool ReadSourceEdits { get; }
    bool SendToLocalMachine { get; }
    bool ExportPlaylistData { get; }
    bool CanImportPossessionEventIDs { get; }

    bool TitleSlides { get; }
    bool GroupSlides { get; }

    bool Basketball { get; }
    bool Baseball { get; }
    bool Softball { get; }
    bool Hockey { get; }

    /// <summary>
    /// Says whether the current scopes authorize use; it is separate from CanUseEditor and the
    /// other feature flags.
    /// </summary>
    bool IsAuthorized { get; }
    bool SynergyCloud { get; }
    bool HighQualityVideo { get; }
    bool SingleClipLoop { get; }
    bool NbaContinuousPlay { get; }
    bool CustomEditSequencer { get; }
    bool CustomEditTimeline { get; }
    bool TeamSourceEditTimeline { get; }
    bool Matrix { get; }
    bool CanUseEditor { get; }
    bool WritableSynergyTimeline { get; }
    bool ImportVideo { get; }
    bool SourceManager { get; }
    bool SingleFileExport { get; }
    bool ColumnTextOverlay { get; }
    bool TagLinking { get; }
    bool LiveTelestration { get; }
    /// <summary>
    /// SubscriptionLevel values follow declaration order: Editor 0, Max 1, MaxPlus 2, MaxTrial 3. A
    /// check such as Subscription &gt;= Max is therefore also true for MaxTrial.
    /// </summary>
    SubscriptionLevel Subscription { get; }
    bool CondensePlayback { get; }
    bool ExpressImport { get; }
    bool LocalCapture { get; }
    bool SystemTaggingTemplates { get; }
    bool VideosPanel { get; }
    bool CameraPanel { get; }
    bool ClipMessaging { get; }

    /// <summary>
    /// Answers for a single permission type passed in by the caller.
    /// </summary>
    bool Can(ScopePermissionType scope);
    #endregion
}
