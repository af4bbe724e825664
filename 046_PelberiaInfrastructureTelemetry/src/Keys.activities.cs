/*
 * Holds the activity-name strings for analytics events as const string fields in static classes
 * nested under Keys.Activities, one class per area, so callers write Keys.Activities.App.Start
 * rather than a literal. Keys is partial; this part adds only the Activities tree, beside the log
 * categories, property keys and action-context values in the other parts. Every member is a
 * compile-time constant, and C# copies const values into each calling assembly, so a changed value
 * reaches a caller only after that caller is rebuilt. Some classes prefix values with a dotted
 * area name, others don't, and some unprefixed values repeat across classes.
 */
namespace Pelberia.Infrastructure.Telemetry
{
    public static partial class Keys
    {
        /// <summary>
        /// Holds no constants itself, only the nested area classes, so every reference takes the
        /// form Keys.Activities.&lt;Area&gt;.&lt;Name&gt;.
        /// </summary>
        public static class Activities
        {
            /// <summary>
            /// Every value here is "app." followed by the field name in camelCase, for example
            /// VideoSeek is "app.videoSeek". Logs.App and several Properties keys also begin with
            /// "app.", but none of their full strings equals any value here, so the prefix alone
            /// does not mark a string as an activity name.
            /// </summary>
            public static class App
            {
                public const string Start = "app.start";
                public const string Stop = "app.stop";
                public const string Login = "app.login";
                public const string Logout = "app.logout";
                public const string VideoModeChanged = "app.videoModeChanged";
                public const string MainTabChanged = "app.mainTabChanged";
                public const string SportChanged = "app.sportChanged";
                public const string ExitVideoPlayer = "app.exitVideoPlayer";
                public const string VideoPlayerOpened = "app.videoPlayerOpened";
                public const string VideoAssetTypeChanged = "app.videoAssetTypeChanged";
                public const string VideoPrerollChanged = "app.videoPrerollChanged";
                public const string VideoPlayback = "app.videoPlayback";
                public const string VideoClipNavigation = "app.videoClipNavigation";
                public const string VideoSeek = "app.videoSeek";
                /// <summary>
                /// "app.videoSeek" is a prefix of "app.videoSeekPosition", so a starts-with match
                /// on VideoSeek also catches this one; use exact comparison to tell them apart.
                /// </summary>
                public const string VideoSeekPosition = "app.videoSeekPosition";
                public const string VideoFrameStep = "app.videoFrameStep";
                public const string VideoStopwatch = "app.videoStopwatch";
                public const string VideoSendToEditor = "app.videoSendToEditor";
                /// <summary>
                /// Likewise "app.videoSendToEditor" is a prefix of this value, so the two separate
                /// only under exact matching.
                /// </summary>
                public const string VideoSendToEditorFromPlayer = "app.videoSendToEditorFromPlayer";
                public const string VideoStandaloneWindow = "app.videoStandaloneWindow";
                public const string VideoCacheDeleted = "app.videoCacheDeleted";
                public const string VideoFullscreen = "app.videoFullscreen";
                public const string VideoMute = "app.videoMute";
                public const string VideoScreenMode = "app.videoScreenMode";
                public const string VideoAngleSelected = "app.videoAngleSelected";
                public const string VideoAutoplayToggled = "app.videoAutoplayToggled";
                public const string VideoLockTimeToggled = "app.videoLockTimeToggled";
                public const string VideoOverlayToggled = "app.videoOverlayToggled";
                public const string VideoOverlayAdjust = "app.videoOverlayAdjust";
                public const string VideoSyncPointSet = "app.videoSyncPointSet";
                public const string VideoSyncPointGoto = "app.videoSyncPointGoto";
                public const string VideoEventSelected = "app.videoEventSelected";
                public const string VideoAtBatSelected = "app.videoAtBatSelected";
                public const string VideoPaneChanged = "app.videoPaneChanged";
                public const string VideoDetailsViewChanged = "app.videoDetailsViewChanged";
                public const string VideoDisplayPickoffAttempts = "app.videoDisplayPickoffAttempts";
                public const string VideoComparePlaylistNameSaved = "app.videoComparePlaylistNameSaved";
                public const string VideoAngleNamesToggled = "app.videoAngleNamesToggled";
                public const string VideoDetailedPitchInfoToggled = "app.videoDetailedPitchInfoToggled";
                /// <summary>
                /// The three settings outcomes are separate strings; note the spelling
                /// "app.settingsCancelled", which differs from the "Cancel" endings used by
                /// DetailsCancel and the share-dialog names, so match it exactly.
                /// </summary>
                public const string SettingsOpened = "app.settingsOpened";
                public const string SettingsApplied = "app.settingsApplied";
                public const string SettingsCancelled = "app.settingsCancelled";
                public const string HelpOpened = "app.helpOpened";
                public const string ReleaseNotesOpened = "app.releaseNotesOpened";
                public const string VideoGuidesOpened = "app.videoGuidesOpened";
                public const string UploadScheduleOpened = "app.uploadScheduleOpened";
                public const string AccountManagementOpened = "app.accountManagementOpened";
            }

            /// <summary>
            /// MultiGame, MultiPractice and Reports all use the same unprefixed value
            /// "searchLoaded", so the emitted string alone cannot show which of the three classes a
            /// caller referenced; keep that in mind before grouping or switching on this value.
            /// </summary>
            public static class MultiGame
            {
                public const string SearchLoaded = "searchLoaded";
            }

            public static class MultiPractice
            {
                public const string SearchLoaded = "searchLoaded";
            }

            /// <summary>
            /// Values here carry no area prefix; "tabChanged" is also the value of
            /// SavedReports.TabChanged and MultiEntity.TabChanged, and "playClicked" equals
            /// SingleGame.PlayClicked.
            /// </summary>
            public static class Reports
            {
                public const string SearchLoaded = "searchLoaded";
                public const string ReportChanged = "reportChanged";
                public const string TabChanged = "tabChanged";
                public const string PlayClicked = "playClicked";
            }

            /// <summary>
            /// Also unprefixed; RefreshClicked is the same string as SingleGame.RefreshClicked, and
            /// TabChanged repeats the Reports and MultiEntity value.
            /// </summary>
            public static class SavedReports
            {
                public const string RefreshClicked = "refreshClicked";
                public const string ShareReport = "shareReport";
                public const string DeleteReport = "deleteReport";
                public const string OpenReport = "openReport";
                public const string TabChanged = "tabChanged";
                public const string CopyToMyReports = "copyToMyReports";
            }

            /// <summary>
            /// Each value is the field name in camelCase with no prefix, e.g. ExportPdf is
            /// "exportPdf". "duplicateTab" is a prefix of "duplicateTabMultiple", so only exact
            /// matching separates DuplicateTab from DuplicateTabMultiple.
            /// </summary>
            public static class MultiEntity
            {
                public const string SearchSeasonsConfirmed = "searchSeasonsConfirmed";
                public const string SaveTab = "saveTab";
                public const string SaveAsTab = "saveAsTab";
                public const string DuplicateTab = "duplicateTab";
                public const string DuplicateTabMultiple = "duplicateTabMultiple";
                public const string AddNewTab = "addNewTab";
                public const string RenameTab = "renameTab";
                public const string CloseTab = "closeTab";
                public const string RevertToSaved = "revertToSaved";
                public const string UndoLast = "undoLast";
                public const string TabChanged = "tabChanged";
                public const string ExportPdf = "exportPdf";
                public const string ExportCsv = "exportCsv";
                public const string ChartViewChanged = "chartViewChanged";
                public const string DuplicateChart = "duplicateChart";
                public const string EditDisplay = "editDisplay";
                public const string DeleteChart = "deleteChart";
            }

            /// <summary>
            /// Values use the "sharedGame." prefix while GamesView uses "game.", so none of these
            /// strings equals a GamesView value even where field names look alike.
            /// </summary>
            public static class SharedGamesView
            {
                public const string Copy = "sharedGame.copy";
                public const string GoToGame = "sharedGame.goToGame";
                public const string DeleteCopied = "sharedGame.deleteCopied";
            }

            /// <summary>
            /// The prefix here is "sharedSession.", in line with the "session." prefix of
            /// PracticesView rather than the class name; GoToSession is
            /// "sharedSession.goToSession".
            /// </summary>
            public static class SharedPracticesView
            {
                public const string Copy = "sharedSession.copy";
                public const string GoToSession = "sharedSession.goToSession";
                public const string DeleteCopied = "sharedSession.deleteCopied";
            }

            /// <summary>
            /// All six values share the "visualFilters." prefix; each pitch-chart entry has a
            /// spray-chart twin that differs only in that word, e.g. PitchChartChanged and
            /// SprayChartChanged.
            /// </summary>
            public static class VisualFilters
            {
                public const string PitchChartChanged = "visualFilters.pitchChartChanged";
                public const string SprayChartChanged = "visualFilters.sprayChartChanged";
                public const string Applied = "visualFilters.applied";
                public const string Cleared = "visualFilters.cleared";
                public const string PitchChartAreaSelected = "visualFilters.pitchChartAreaSelected";
                public const string SprayChartAreaSelected = "visualFilters.sprayChartAreaSelected";
            }

            /// <summary>
            /// Unprefixed: Export is just "export", while GamesView.Export is "game.export", so the
            /// same field name gives two different strings. RefreshClicked and PlayClicked repeat
            /// values from SavedReports and Reports.
            /// </summary>
            public static class SingleGame
            {
                public const string GameSelected = "gameSelected";
                public const string PitchViewChanged = "pitchViewChanged";
                public const string PitchSelected = "pitchSelected";
                public const string AtBatSelected = "atBatSelected";
                public const string RefreshClicked = "refreshClicked";
                public const string DisplayPickoffAttemptsToggled = "displayPickoffAttemptsToggled";
                public const string Export = "export";
                public const string TableColumnChanged = "tableColumnChanged";
                public const string TableColumnsReset = "tableColumnsReset";
                public const string QuickSelectAtBatToggled = "quickSelectAtBatToggled";
                public const string TeamAtBatsToggled = "teamAtBatsToggled";
                public const string AtBatDetailsViewChanged = "atBatDetailsViewChanged";
                public const string PlayClicked = "playClicked";
            }

            /// <summary>
            /// Unprefixed and dotless, so SessionSelected is "sessionSelected" and none of these
            /// equals a "session."-prefixed PracticesView value.
            /// </summary>
            public static class SinglePractice
            {
                public const string SessionSelected = "sessionSelected";
                public const string SessionViewed = "sessionViewed";
                public const string SessionExited = "sessionExited";
                public const string PlayVideoFromList = "playVideoFromList";
                public const string PracticeGroupSelected = "practiceGroupSelected";
                public const string PracticePlayerSelected = "practicePlayerSelected";
                public const string BullpenGroupSelected = "bullpenGroupSelected";
                public const string SprayChartSelectionChanged = "sprayChartSelectionChanged";
            }

            /// <summary>
            /// Every value starts with "session.". From Edit through Encoding, except PlayVideo,
            /// each field name also appears in GamesView with the same suffix under "game.", e.g.
            /// AddDataFile is "session.addDataFile" here and "game.addDataFile" there; renaming one
            /// side alone breaks that one-to-one pairing of strings.
            /// </summary>
            public static class PracticesView
            {
                public const string Edit = "session.edit";
                public const string DetailsCancel = "session.detailsCancel";
                public const string Add = "session.add";
                public const string Apply = "session.apply";
                public const string AddDataFile = "session.addDataFile";
                public const string ImportDataFileFailed = "session.importDataFileFailed";
                public const string ViewDataFile = "session.viewDataFile";
                public const string RemoveDataFile = "session.removeDataFile";
                public const string AddPitchComFile = "session.addPitchComFile";
                public const string ImportPitchComFileFailed = "session.importPitchComFileFailed";
                public const string RemovePitchComFile = "session.removePitchComFile";
                /// <summary>
                /// "session.importVideoAngle" is a prefix of "session.importVideoAngleCount", so a
                /// starts-with match on ImportVideoAngle picks up both.
                /// </summary>
                public const string ImportVideoAngleCount = "session.importVideoAngleCount";
                public const string ImportVideoAngle = "session.importVideoAngle";
                public const string SendOffline = "session.sendOffline";
                public const string RemoveFromOffline = "session.removeFromOffline";
                public const string Share = "session.share";
                public const string ShareDialogCancel = "session.shareDialogCancel";
                public const string ShareDialogAddGroup = "session.shareDialogAddGroup";
                public const string ShareDialogDeleteGroup = "session.shareDialogDeleteGroup";
                public const string ShareDialogEditGroup = "session.shareDialogEditGroup";
                public const string ShareDialogOpenGroup = "session.shareDialogOpenGroup";
                public const string ShareDialogSaveGroup = "session.shareDialogSaveGroup";
                public const string ShareDialogApply = "session.shareDialogApply";
                public const string Delete = "session.delete";
                public const string AddVideoFile = "session.addVideoFile";
                public const string DeleteVideoFile = "session.deleteVideoFile";
                public const string PlayVideo = "session.playVideo";
                /// <summary>
                /// Within this class the simple name Encoding binds to this constant before
                /// System.Text.Encoding, so code written inside it needs the full name for the
                /// framework type.
                /// </summary>
                public const string Encoding = "session.encoding";
                /// <summary>
                /// AddToGroup through RemoveLabel, like PlayVideo above, have no counterpart in
                /// GamesView.
                /// </summary>
                public const string AddToGroup = "session.addToGroup";
                public const string CreateGroup = "session.createGroup";
                public const string DeleteGroup = "session.deleteGroup";
                public const string UngroupClips = "session.ungroupClips";
                public const string MoveClips = "session.moveClips";
                public const string AddPlayer = "session.addPlayer";
                public const string AddLabels = "session.addLabels";
                public const string RemovePlayer = "session.removePlayer";
                public const string RemoveLabel = "session.removeLabel";
            }

            /// <summary>
            /// Every value is "game." followed by the field name in camelCase, e.g.
            /// LinkGameSearchApply is "game.linkGameSearchApply".
            /// </summary>
            public static class GamesView
            {
                public const string StatusChanged = "game.statusChanged";
                public const string Delete = "game.delete";
                public const string Edit = "game.edit";
                public const string Add = "game.add";
                public const string Apply = "game.apply";
                public const string Export = "game.export";
                public const string ImportTab = "game.importTab";
                public const string SyncTab = "game.syncTab";
                public const string SendOffline = "game.sendOffline";
                public const string RemoveFromOffline = "game.removeFromOffline";
                public const string Share = "game.share";
                public const string ShareDialogCancel = "game.shareDialogCancel";
                public const string ShareDialogAddGroup = "game.shareDialogAddGroup";
                public const string ShareDialogDeleteGroup = "game.shareDialogDeleteGroup";
                public const string ShareDialogEditGroup = "game.shareDialogEditGroup";
                public const string ShareDialogOpenGroup = "game.shareDialogOpenGroup";
                public const string ShareDialogSaveGroup = "game.shareDialogSaveGroup";
                public const string ShareDialogApply = "game.shareDialogApply";
                public const string Linked = "game.linked";
                public const string DetailsCancel = "game.detailsCancel";
                public const string LinkGameSearchOpen = "game.linkGameSearchOpen";
                public const string LinkGameSearchSelect = "game.linkGameSearchSelect";
                public const string LinkGameSearchApply = "game.linkGameSearchApply";
                public const string LinkGameSearchCancel = "game.linkGameSearchCancel";
                public const string Unlink = "game.unlink";
                public const string AddDataFile = "game.addDataFile";
                public const string ImportDataFileFailed = "game.importDataFileFailed";
                public const string ViewDataFile = "game.viewDataFile";
                public const string RemoveDataFile = "game.removeDataFile";
                public const string AddPitchComFile = "game.addPitchComFile";
                public const string ImportPitchComFileFailed = "game.importPitchComFileFailed";
                public const string RemovePitchComFile = "game.removePitchComFile";
                public const string ImportVideoAngleCount = "game.importVideoAngleCount";
                public const string ImportVideoAngle = "game.importVideoAngle";
                public const string AddVideoFile = "game.addVideoFile";
                public const string DeleteVideoFile = "game.deleteVideoFile";
                public const string Encoding = "game.encoding";
                /// <summary>
                /// The Sync entries become "game.sync" plus the rest of the field name, so
                /// SyncSyncPointCreate gives "game.syncSyncPointCreate" with the repeated word
                /// kept. SyncTab ("game.syncTab") also starts with "game.sync", so a prefix match
                /// on it catches SyncTab as well.
                /// </summary>
                public const string SyncApply = "game.syncApply";
                public const string SyncCancel = "game.syncCancel";
                public const string SyncUndo = "game.syncUndo";
                public const string SyncRedo = "game.syncRedo";
                public const string SyncVideoAngle = "game.syncVideoAngle";
                public const string SyncZoom = "game.syncZoom";
                public const string SyncSyncPointCreate = "game.syncSyncPointCreate";
                public const string SyncSyncPointModify = "game.syncSyncPointModify";
                public const string SyncSyncPointRemove = "game.syncSyncPointRemove";
                public const string SyncSyncPointPrevious = "game.syncSyncPointPrevious";
                public const string SyncSyncPointNext = "game.syncSyncPointNext";
                public const string SyncTimelineSeek = "game.syncTimelineSeek";
                public const string SyncFullscreen = "game.syncFullscreen";
                public const string SyncEventSync = "game.syncEventSync";
                public const string SyncEventUnsync = "game.syncEventUnsync";
                public const string SyncEventEditTimestamps = "game.syncEventEditTimestamps";
                public const string SyncEventPrevious = "game.syncEventPrevious";
                public const string SyncEventNext = "game.syncEventNext";
                public const string SyncEventDataStartTime = "game.syncEventDataStartTime";
                public const string SyncEventTimelineSelect = "game.syncEventTimelineSelect";
                public const string SyncEventListSelect = "game.syncEventListSelect";
                public const string SyncEventEditApply = "game.syncEventEditApply";
                public const string SyncEventEditCancel = "game.syncEventEditCancel";
                public const string SyncEventViewMode = "game.syncEventViewMode";
                public const string SyncEventTracksLayout = "game.syncEventTracksLayout";
            }

            public static class Log
            {
                /// <summary>
                /// Log values join area and name with no dot; Open is the bare "log" and every
                /// other value here starts with "log", so "log" prefixes them all and only exact
                /// matching picks out Open.
                /// </summary>
                public const string Open = "log";
                public const string OpenCancel = "logOpenCancel";
                public const string ViewMode = "logViewMode";
                public const string ViewModeCancel = "logViewModeCancel";
                public const string ExitCancel = "logExitCancel";
                public const string PbpEditEvent = "logPbpEditEvent";
                public const string PbpInsertEvent = "logPbpInsertEvent";
                public const string PbpDeleteEvent = "logPbpDeleteEvent";
                public const string PbpDeleteAtBat = "logPbpDeleteAtBat";
                public const string PbpMergeAtBat = "logPbpMergeAtBat";
                public const string PbpInsertAtBat = "logPbpInsertAtBat";
                public const string PbpInsertPitch = "logPbpInsertPitch";
                public const string PbpAddLastPitch = "logPbpAddLastPitch";
                public const string PbpSplitAtBat = "logPbpSplitAtBat";
                public const string PbpViewType = "logPbpViewType";
                public const string EventSave = "logEventSave";
            }

            /// <summary>
            /// Values start with "player."; the Merge entries add a second level, e.g. MergeApply
            /// is "player.merge.apply", and these are the only three-part names in the Activities
            /// tree.
            /// </summary>
            public static class ManagementPlayersView
            {
                public const string Add = "player.add";
                public const string Edit = "player.edit";
                public const string Delete = "player.delete";
                public const string MergeOpen = "player.merge.open";
                public const string MergeClose = "player.merge.close";
                public const string MergeSearch = "player.merge.search";
                public const string MergeApply = "player.merge.apply";
                public const string MergeSwap = "player.merge.swap";
                public const string MergeTab = "player.merge.tab";
                public const string MergeClear = "player.merge.clear";
                public const string MergeRefresh = "player.merge.refresh";
                public const string MergeDataSource = "player.merge.dataSource";
            }

            /// <summary>
            /// Same "&lt;entity&gt;.&lt;verb&gt;" form as the first three ManagementPlayersView
            /// entries, under "team.".
            /// </summary>
            public static class ManagementTeamsView
            {
                public const string Add = "team.add";
                public const string Edit = "team.edit";
                public const string Delete = "team.delete";
            }

            /// <summary>
            /// Every value is "transfer." plus the field name in camelCase; each is an independent
            /// name and nothing here relates start, pause, cancel and delete to one another.
            /// </summary>
            public static class TransferView
            {
                public const string StartUpload = "transfer.startUpload";
                public const string PauseUpload = "transfer.pauseUpload";
                public const string ViewVideoFiles = "transfer.viewVideoFiles";
                public const string RemoveFromList = "transfer.removeFromList";
                public const string CancelUpload = "transfer.cancelUpload";
                public const string DeleteUpload = "transfer.deleteUpload";
                public const string VideoFilesTabChanged = "transfer.videoFilesTabChanged";
            }

            /// <summary>
            /// These activity names share the "filter." prefix with Properties.FilterName
            /// ("filter.name") and Properties.FilterAction ("filter.action"), so a string starting
            /// with "filter." may be either an activity name or a property key.
            /// </summary>
            public static class Filter
            {
                public const string ResetAll = "filter.resetAll";
                public const string ClearFilters = "filter.clearFilters";
                public const string DataSource = "filter.dataSource";
                public const string EventTypes = "filter.eventTypes";
            }

            /// <summary>
            /// Each value is "tableFilters." plus the field name in camelCase; the Bip abbreviation
            /// is kept as it stands in both.
            /// </summary>
            public static class TableFilters
            {
                public const string PitchType = "tableFilters.pitchType";
                public const string PitchResult = "tableFilters.pitchResult";
                public const string BipType = "tableFilters.bipType";
                public const string BipResult = "tableFilters.bipResult";
                public const string NonBipResult = "tableFilters.nonBipResult";
            }
        }
    }
}
