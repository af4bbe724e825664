/*
 * Names the info dialogs the editor can show. Members are numbered by position from zero, so None
 * is 0 and is also the default value of an uninitialized field.
 */
using System;

namespace Pelberia.Editor.Model.Configuration;

public enum InfoDialogKind
{
    None,
    AppDirectory,
    CustomerEdits,
    EditFolders,
    /// <summary>
    /// ExpressImport and SynergyCloud are obsolete but keep their places; removing either one would
    /// change the numbers of all later members.
    /// </summary>
    [Obsolete("Not used anymore")]
    ExpressImport,
    MatrixView,
    [Obsolete("Not used anymore")]
    SynergyCloud,
    TaggingButtonHotkey,
    TaggingLinks,
    TaggingTemplate,
    VideoAssetLocalColumn,
    ClearCachedClips,
    TaggingHierarchy,
    RecordingStats,
    ImportingVideo,
    AddSegment,
    ShareEdit,
    ObsStreaming,
    ImportingVideoExpressOption,
    SequencerView,
    TaggingTemplateSynergyPresetRoster,
    TaggingTemplateSynergyPresetPossessions,
    TaggingTemplateSynergyPresetPractice,
    TaggingDuplicatePresetButton,
    TaggingSustainedLabel,
    ClipCheckUpDocked,
    SourceEdits,
    VideoAssets,
    TaggingCanvasProperties,
    Matrix
}
