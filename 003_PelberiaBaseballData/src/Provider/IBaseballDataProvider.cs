/*
 * Declares the async query and command contracts for baseball data, with one small interface per
 * area: events, training, analytics, scouting, comments, lineups, injuries, translators and more.
 * IBaseballDataProvider folds most of them together with report and saved-query lookups, so one
 * implementation can be passed wherever a single area's interface is needed. Almost every member
 * returns a Task and takes an optional CancellationToken. Event entry uses IObservable and comment
 * browsing uses IAsyncEnumerable instead. Members with nullable results may complete with null, so
 * callers must check. The file aliases pin QueryCommandResult, TrainingWorkoutLabel and
 * WorkoutResultQueryFilterExt to single types, whatever the other imported namespaces contain.
 */
using Pelberia.Api.Commands;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.DataContracts;
using Pelberia.Client;
using Pelberia.Client.Reports;
using Pelberia.Client.Web;
using Pelberia.Common.Reporting;
using Pelberia.Common.Security;
using LanvaLix; using LanvaLix.Analytics; using LanvaLix.Analytics.Injuries; using LanvaLix.Annotation; using LanvaLix.Annotation.Query; using LanvaLix.Annotation.Report; using LanvaLix.Assets; using LanvaLix.Assets.Documents; using LanvaLix.Attributes; using LanvaLix.Baseball; using LanvaLix.Baseball.DataContext; using LanvaLix.Baseball.DataContext.LineSignals; using LanvaLix.Baseball.DataContext.Tags; using LanvaLix.Baseball.DataExport; using LanvaLix.Baseball.DataImport; using LanvaLix.Baseball.GameGenieOptions; using LanvaLix.Baseball.Games; using LanvaLix.Baseball.Games.BallInPlayZones; using LanvaLix.Baseball.Games.PitchZones; using LanvaLix.Baseball.Practice; using LanvaLix.Baseball.Team; using LanvaLix.Baseball.Video; using LanvaLix.Configuration; using LanvaLix.Configuration.Query; using LanvaLix.Dashboard; using LanvaLix.DataLog; using LanvaLix.DataTranslation; using LanvaLix.Filters; using LanvaLix.Flowsheet; using LanvaLix.Identity; using LanvaLix.Notes; using LanvaLix.Notification; using LanvaLix.OfficialsLocation; using LanvaLix.Operations; using LanvaLix.Organization; using LanvaLix.Physical; using LanvaLix.RulesManagment; using LanvaLix.Security; using LanvaLix.Security.AuthToken; using LanvaLix.Security.Control; using LanvaLix.Security.Control.Device; using LanvaLix.Security.Preflight; using LanvaLix.Security.Query; using LanvaLix.Stats.Calculations; using LanvaLix.Stats.Scouting; using LanvaLix.Stats.Utility; using LanvaLix.Vendor;
using Pelberia.Model.Data;
using Pelberia.Model.Data.Configuration;
using Pelberia.Model.Data.Entities.Query;
using Pelberia.Model.Data.Query;
using System.Reactive;
using System.Reactive.Linq;
using QueryCommandResult = Pelberia.Api.Commands.QueryCommandResult<LanvaLix.Configuration.Query.APIConfigurationQuery>;
using TrainingWorkoutLabel = LanvaLix.Baseball.Practice.TrainingWorkoutLabel;
using WorkoutResultQueryFilterExt = LanvaLix.Baseball.Practice.WorkoutResultQueryFilterExt;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// Implementers must supply every member of all the listed interfaces.
/// ITrainingSessionAnnotationDataProvider, IPracticeSessionAnnotationDataProvider,
/// IPracticeAnnotationRelationshipDataProvider, IPracticeLeadAnnotationDataProvider and
/// ITrainingSummaryReportDataProvider are declared in this file but are not listed, so a reference
/// of this type does not expose their members.
/// </summary>
public interface IBaseballDataProvider : IDataProvider, IInsightsDataProvider, IEventsDataProvider, ITrainingDataProvider,
    ITrainingWorkoutLabelDataProvider, IBookmarkDataProvider, IAnalyticsDataProvider,
    IScoutingDataProvider, ICommentsDataProvider, IVideoDestinationDataProvider, ILineupsDataProvider, IInjuriesDataProvider,
    IEventDataEntryRouteDataProvider, IWorkflowDataProvider, IGameGenieOptionsDataProvider, ICustomDashboardDataProvider,
    IRemoteStorageDataProvider, IAccountFileStorageDataProvider, IExportMannerDataProvider, IStatsTranslatorProvider, ITaggingOptionsProvider,
    IPitchResultsLibraryProvider, IBaseballHistoricalInsightsDataProvider, IMediaPickerProvider, IPositionKeyStatsDataProvider,
    IBaseballInjuryMetadataDataProvider, IBaseballInjuriesDataProvider
{
    /// <summary>
    /// Needs a GenerateReportCommandResult, so a report command must already have produced its
    /// result before this call turns it into a GeneratedReport with the help of the factory.
    /// </summary>
    Task<GeneratedReport> GetReport(GenerateReportCommandResult result,
        IReportParamterFactory factory, CancellationToken cancellation = default);

    /// <summary>
    /// QueryCommandResult is the file alias for QueryCommandResult&lt;APIConfigurationQuery&gt;, so
    /// both lookups complete with a configuration query, found here by id and below by QueryName.
    /// </summary>
    Task<QueryCommandResult> GetQueryById(string queryId, CancellationToken cancellation = default);

    /// <summary>
    /// CommandContext defaults to null, so a lookup by name needs no context.
    /// </summary>
    Task<QueryCommandResult> GetQueryByName(QueryName name, CommandContext? context = null,
        CancellationToken cancellation = default);
}

public interface IInsightsDataProvider
{
    /// <summary>
    /// contextGuids is optional and may be null, whereas GetInsightsHistory below requires its
    /// emailGuids and allows only contexts to be null.
    /// </summary>
    Task<Insights> GetInsights(IEnumerable<string>? contextGuids = null, CancellationToken cancellation = default);
    Task<IEnumerable<Insight>> GetInsightsHistory(IEnumerable<string> emailGuids, IEnumerable<string>? contexts = null, CancellationToken cancellation = default);
}

public interface IEventsDataProvider
{
    Task<string> SearchUnmatchedPitches(UnmatchedPitchesFilters filters, CancellationToken cancellation = default);
    /// <summary>
    /// Posting one Event completes with a sequence, so a single post can yield more than one event.
    /// </summary>
    Task<IEnumerable<Event>> PostEvent(Event evt, CancellationToken cancellation = default);
    /// <summary>
    /// Emits from and to pairs for the given entity. There is no CancellationToken, so callers stop
    /// it, like SaveEventEntry below, by disposing their subscription.
    /// </summary>
    IObservable<(IEventEntity from, IEventEntity to)> ValidateViaEventConventions(IEventEntity entity);


    IObservable<IEventEntity> SaveEventEntry(IEventEntity entity);
    /// <summary>
    /// Unlike the rest of this interface, the cancellation token has no default and must be passed.
    /// The call also takes an UploadProgressTracker with the import command, session id and key.
    /// </summary>
    Task<string> PostUserScore(UploadProgressTracker uploadProgressTracker, IImportPlateAppearancesCommand command, string sessionId, string key, CancellationToken cancellation);

    Task<EventTransform> GetEventTransform(EventTransformBase input, CancellationToken cancellation = default);
    Task<EventValidation> GetEventValidations(CancellationToken cancellation = default);
}

public interface ITrainingDataProvider
{
    Task<IEnumerable<PracticeSessionAnnotation>> GetTrainingSessionAnnotation(
        PracticeSessionAnnotationQueryFilter filter, CancellationToken cancellation = default);

    /// <summary>
    /// Same signature as
    /// ITrainingSessionAnnotationDataProvider.GetTrainingSessionAnnotationSummaries, including the
    /// cancellationToken name, but the interfaces are unrelated, so implementing one does not
    /// satisfy the other.
    /// </summary>
    Task<TrainingSessionAnnotationSummariesQueryResult> GetTrainingSessionAnnotationSummaries(
        TrainingSessionAnnotationSummariesQueryFilter annotationFilterExt,
        CancellationToken cancellationToken = default);

    Task<IEnumerable<TrainingSessionLeadDrill>> GetTrainingSessionLeadDrill(EntityByKeysFilter<string> filter,
        CancellationToken cancellation = default);

    /// <summary>
    /// Returns a non-nullable label by id, whereas the GetById extension over
    /// ITrainingWorkoutLabelDataProvider returns null when the batch is empty.
    /// </summary>
    Task<TrainingWorkoutLabel> GetTrainingWorkoutLabelById(string labelId,
        CancellationToken cancellation = default);

    Task<WorkoutResultQueryResult> GetTrainingWorkoutResultFiltered(WorkoutResultQueryFilterExt workoutFilter,
        CancellationToken cancellation = default);

    /// <summary>
    /// May complete with null, so check before reading the summary.
    /// </summary>
    Task<TrainingSummaryResult?> GetTrainingSeasonSummary(TrainingSummaryQueryFilter filter,
        CancellationToken cancellation = default);
}

public interface ITrainingWorkoutLabelDataProvider
{
    Task<IEnumerable<TrainingWorkoutLabel>> GetAllTrainingWorkoutLabel(CancellationToken cancellationToken = default);

    /// <summary>
    /// Batch form: a sequence of ids in, a sequence of labels out. The single-id extension passes a
    /// one-element collection and takes the first result.
    /// </summary>
    Task<IEnumerable<TrainingWorkoutLabel>> GetById(IEnumerable<string> labelIds, CancellationToken cancellation = default);
}

public interface ITrainingSessionAnnotationDataProvider
{
    Task<TrainingSessionAnnotationSummariesQueryResult> GetTrainingSessionAnnotationSummaries(
        TrainingSessionAnnotationSummariesQueryFilter annotationFilterExt, CancellationToken cancellationToken = default);
}

public interface IPracticeSessionAnnotationDataProvider
{
    /// <summary>
    /// Four GetBySession overloads differ only by filter type: a sequence of ids, a keys filter, a
    /// team, or a team after a date.
    /// </summary>
    Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(IEnumerable<string> sessionIds,
        CancellationToken cancellation = default);

    Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(EntityByKeysFilter<string> filter,
        CancellationToken cancellation = default);

    Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(EntityByTeam filter,
        CancellationToken cancellation = default);

    Task<IEnumerable<PracticeSessionAnnotation>> GetBySession(EntityByTeamAfterDate filter,
        CancellationToken cancellation = default);
}

public interface IWorkflowDataProvider
{
    Task<IEnumerable<DataSubset>> GetDataSubsets(CancellationToken cancellation = default);
    /// <summary>
    /// The only member here without a CancellationToken, so this call cannot be cancelled through
    /// its signature.
    /// </summary>
    Task<IEnumerable<CurrentUserDataSubsetRole>> GetCurrentUserDataSubsetRoles();
    Task<IEnumerable<DataEntryFlow>> GetDataEntryFlows(CancellationToken cancellation = default);
}

public interface IPracticeAnnotationRelationshipDataProvider
{
    Task<IEnumerable<PracticeAnnotationRelationship>> GetUsageCount(
        PracticeAnnotationRelationshipReferenceUsageCountFilter filter, CancellationToken cancellation = default);
}

public interface IPracticeLeadAnnotationDataProvider
{
    /// <summary>
    /// Shares the GetBySession name with IPracticeSessionAnnotationDataProvider but yields
    /// PracticeLeadAnnotation items and has only the keys-filter form.
    /// </summary>
    Task<IEnumerable<PracticeLeadAnnotation>> GetBySession(EntityByKeysFilter<string> filter,
        CancellationToken cancellation = default);
}

public interface ITrainingSummaryReportDataProvider
{
    /// <summary>
    /// Completes with a Stream of PDF content built from the request.
    /// </summary>
    Task<System.IO.Stream> ExportSummaryReportPdf(TrainingSummaryReportRequest request,
        CancellationToken cancellation = default);

    /// <summary>
    /// Takes PDF content as a Stream together with a request and completes with an id string. A
    /// stream from ExportSummaryReportPdf has the matching type.
    /// </summary>
    Task<string> GetTrainingSummaryReportId(System.IO.Stream pdfContent,
        TrainingSummaryReportRequest request, CancellationToken cancellation = default);
}

public interface IAnalyticsDataProvider
{
    /// <summary>
    /// Keys here are strings, whereas one GetGameStatsStatsLive overload below takes uint keys.
    /// </summary>
    Task<GameSummaryTeamsStats> GetGameSummaryStats(EntityByKeysFilter<string> filter,
        CancellationToken cancellation = default);
    Task<GamePitcherStats> GetPitcherStats(GamePitcherStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<GameHitterStats> GetHitterStats(GameHitterStatsQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// gameOwnerId may be null, and eventIid is passed as a string.
    /// </summary>
    Task<IEnumerable<IStats>> GetHitterSummary(string eventIid, string? gameOwnerId, CancellationToken cancellation = default);
    Task<IEnumerable<IStats>> GetPitcherSummary(string eventIid, string? gameOwnerId, CancellationToken cancellation = default);
    /// <summary>
    /// The two live-game lookups may complete with null, unlike the game and pitch summary calls
    /// next to them.
    /// </summary>
    Task<LiveGameHitterStats?> GetLiveGameHitterStats(GameEventQueryFilter filter, CancellationToken cancellation = default);
    Task<LiveGamePitcherStats?> GetLiveGamePitcherStats(GameEventQueryFilter filter, CancellationToken cancellation = default);
    Task<PitchSummaryQueryResult> GetPitchSummary(PitchSummaryQueryFilter filter, CancellationToken cancellation = default);
    Task<GameSummaryTeamsStats> GetGameSummaryStatsLive(GameEventQueryFilter eventFilter, CancellationToken cancellation = default);
    Task<HitterStatsQueryResult> GetHitterStatsCustom(HitterStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<PitcherStatsQueryResult> GetPitcherStatsCustom(PitcherStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<GameStatsResult> GetGameStatsStatsLive(GameStatsQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// Overload of the call above that takes uint keys instead of a GameStatsQueryFilter. Both
    /// complete with GameStatsResult.
    /// </summary>
    Task<GameStatsResult> GetGameStatsStatsLive(EntityByKeysFilter<uint> filter, CancellationToken cancellation = default);
    Task<AccumulatedStats> GetAccumulatedStatsStatsLive(AccumulatedStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<PositionStatsResult> GetPositionStatsStatsLive(PositionStatsQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// Both the type argument and the result are nullable.
    /// </summary>
    Task<StatsTranslationTable?> GetStatsTranslationConfiguration(string? type, CancellationToken cancellation = default);
    Task<PitcherAccumulatedStatsQueryResult> GetUnconditionalPitcherAccumulatedStats(PitcherAccumulatedStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<HitterAccumulatedStatsQueryResult> GetUnconditionalHitterAccumulatedStats(HitterAccumulatedStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<HitterSplitsAccumulatedStatsQueryResult> GetUnconditionalHitterSplitsAccumulatedStats(HitterSplitsAccumulatedStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<PitcherSplitsAccumulatedStatsQueryResult> GetUnconditionalPitcherSplitsAccumulatedStats(PitcherSplitsAccumulatedStatsQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// Its token parameter is named cancellationToken, unlike its neighbours, which matters to
    /// callers that pass it as a named argument.
    /// </summary>
    Task<DefinedQueryItemizedStatisticResult> GetDefinedStats(DefinedStatsQueryFilter statsDefinitionFilter, CancellationToken cancellationToken = default);
    Task<CustomStats?> GetGamePlayerStats(GameAccountPlayerKeyStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<PitcherVelocityStatsQueryResult> GetPitcherVelocityStats(PitcherVelocityStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<StatisticsResult> GetPeriodStats(StatisticsQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// Besides the filter, this needs the result name and the incentive name as required strings.
    /// </summary>
    Task<IEnumerable<TeamGameAndGameGeniePlayerStat>> GetTeamPerformanceStats(ReportDataQueryFilter filter, string resultName, string incentiveName, CancellationToken cancellation = default);
}

public interface IScoutingDataProvider
{
    Task<StatsResult> GetStatsThatMakeUp(StatsFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// This call and the next both take one spray chart id and complete with key-value pairs of
    /// IStats.
    /// </summary>
    Task<IEnumerable<KeyAndValue<IStats>>> GetAccumulatedScoutingStats(string sprayChartId, CancellationToken cancellation = default);
    Task<IEnumerable<KeyAndValue<IStats>>> GetAccumulatedVelocityStats(string sprayChartId, CancellationToken cancellation = default);
    Task<AccumulatedIndividualPitchesFacedStats> CalculatedAccumulatedHitterStats(AccumulatedIndividualPitchesFacedStatsFilter filter, CancellationToken cancellation = default);
    Task<AccumulatedHittingLineupStats> GetAccumulatedHittingLineupStats(AccumulatedHittingLineupStatsFilter filter, CancellationToken cancellation = default);
    Task<PitcherEventStats> GetPitcherEventCounts(PitcherEventStatsQueryFilter filter, CancellationToken cancellation = default);
    Task<HitterEventStats> GetHitterEventCounts(HitterEventStatsQueryFilter filter, CancellationToken cancellation = default);
}

public interface IInjuriesDataProvider
{
    Task<InjuriesStatisticsResult> GetInjuriesStatistics(InjuriesStatisticsQueryFilter filter, CancellationToken cancellation = default);
}

public interface IBaseballInjuryMetadataDataProvider
{
    /// <summary>
    /// May complete with null when the filter matches nothing returned.
    /// </summary>
    Task<InjuryMetadataGroup?> GetInjuryMetadata(EntityByKeyFilter filter, CancellationToken cancellation = default);

    /// <summary>
    /// IBaseballInjuriesDataProvider declares a SendBreakdownFeedGroup of the same name. On
    /// IBaseballDataProvider the two are overloads chosen by the group type: InjuryMetadataGroup or
    /// InjuryLogGroup.
    /// </summary>
    Task SendBreakdownFeedGroup(InjuryMetadataGroup injuryMetadataGroup, CancellationToken cancellation = default);
}

public interface IBaseballInjuriesDataProvider
{
    Task<InjuryLogGroup?> GetInjuries(EntityByKeyFilter command, CancellationToken cancellationToken = default);

    Task SendBreakdownFeedGroup(InjuryLogGroup injuryLogGroup, CancellationToken cancellation = default);
}

public interface  ICommentsDataProvider
{
    /// <summary>
    /// Yields comments one at a time through await foreach instead of completing with a whole
    /// collection.
    /// </summary>
    IAsyncEnumerable<BrowseComment> GetBrowseComments(BrowseCommentQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// UpdateNote and the two delete methods complete with a uint rather than the changed entity.
    /// </summary>
    Task<uint> UpdateNote(UpdateUserNotesConfigurationCommand command, CancellationToken cancellation = default);
    Task<uint> DeleteUserNoteById(string id, CancellationToken cancellation = default);
    Task<uint> DeleteComment(string assetId, string recordId, CancellationToken cancellation = default);
    Task<AssetBrowseItem?> GetAssetBrowseItem(CommentableEntityKeys entityKeys, string comment, CancellationToken cancellation = default);
    Task<EditableComment?> GetCommentByEntityKeys(CommentableEntityKeys entityKeys, CancellationToken cancellation = default);
    Task<NoteResults> GetNoteResults(BrowseCommentQueryFilter filter, CancellationToken cancellation = default);
    #region Notes
    Task<IEnumerable<UserNotesConfiguration>> GetCompleteNotes(GetCompleteNotesQueryFilter filter, CancellationToken cancellation = default);

    Task<IEnumerable<UserNotesConfigurationLite>> GetNotes(UserNotesConfigurationQueryFilter filter, CancellationToken cancellation = default);
    /// <summary>
    /// The token parameter is named cancel, so named-argument callers must write cancel:.
    /// </summary>
    Task<AssetBrowseItem?> GetAssetBrowseItemByCommentedEntityId(string id, CancellationToken cancel = default);
    #endregion
}


public interface IVideoDestinationDataProvider
{
    /// <summary>
    /// Completes with a concrete List, unlike the IEnumerable results elsewhere in this file.
    /// </summary>
    Task<List<VideoDestination>> GetVideoDestinations(CancellationToken cancellation = default);
}

public interface ILineupsDataProvider
{
    Task<CreateOrSetGameLineupResult> InitiateLineupBattery(string gameIid, CancellationToken cancellation = default);

    Task<DefaultLineupQueryResult> GetDefaultStartingLineup(CancellationToken cancellation = default);

    Task<IEnumerable<GameLineupKind>> GetGameLineupConfig(EntityByKeysFilter<string> filter,
        CancellationToken cancellation = default);

    /// <summary>
    /// Completes with no value, so an error shows only as a faulted task.
    /// </summary>
    Task PostLineupUploadSummary(LineupUploadSummaryRequest request,
        CancellationToken cancellation = default);

    Task<LineupsQueryResult> GetCurrentGameLineups(EntityByKeysFilter<string> filter,
        CancellationToken cancellation = default);
}

public interface IGameGenieOptionsDataProvider
{
    Task<GameGenieOptionGroup> GetPitchingOptions(CancellationToken cancellation = default);
    Task<GameGenieOptionGroup> GetOffensiveOptions(CancellationToken cancellation = default);
}


public interface ICustomDashboardDataProvider
{
    Task<LatestCustomDashboardPerType> GetLatestCustomDashboardPerType(
        CustomDashboardChartTypeQueryFilter typeFilter,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes no filter and may complete with null.
    /// </summary>
    Task<CustomDashboardView?> GenerateCustomDashboardReport(CancellationToken cancellationToken = default);
}

public interface IRemoteStorageDataProvider
{
    /// <summary>
    /// Same shape as GetAccountFileStorage below: a nullable client sequence in,
    /// APIConfigurationAppStorageResults out.
    /// </summary>
    Task<APIConfigurationAppStorageResults> GetRemoteStorage(IEnumerable<string>? client, CancellationToken cancellationToken = default);
}

public interface IAccountFileStorageDataProvider
{
    Task<APIConfigurationAppStorageResults> GetAccountFileStorage(IEnumerable<string>? client, CancellationToken cancellationToken = default);
}

public interface IExportMannerDataProvider
{
    Task<GameUploadDestinationCollection> GetDestination(GameUploadDestinationQueryFilter filter,
        CancellationToken cancellation = default);
}

public interface IStatsTranslatorProvider
{
    /// <summary>
    /// Only the base translator is typed as the IStatsTranslator interface. The source-specific
    /// getters return the concrete JsonStatsTranslator, and every getter may complete with null.
    /// </summary>
    Task<IStatsTranslator?> GetBaseTranslator(CancellationToken cancellation = default);
    Task<JsonStatsTranslator?> GetDataCrewTranslator(CancellationToken cancellation = default);
    Task<JsonStatsTranslator?> GetTrackmanTranslator(CancellationToken cancellation = default);
    Task<JsonStatsTranslator?> GetHawkeyeTranslator(CancellationToken cancellation = default);
    Task<JsonStatsTranslator?> GetLtsTranslator(CancellationToken cancellation = default);
    /// <summary>
    /// The home and away getters name their token cancellationToken, unlike the other getters here.
    /// </summary>
    Task<JsonStatsTranslator?> GetHomeTeamTranslator(CancellationToken cancellationToken = default);
    Task<JsonStatsTranslator?> GetAwayTeamTranslator(CancellationToken cancellationToken = default);
}

public interface ITaggingOptionsProvider
{
    /// <summary>
    /// May complete with null, so callers need a fallback for missing tagging options.
    /// </summary>
    Task<GameTaggingOptions?> GetGameTaggingOptions(GameTaggingOptionsQueryFilter filter, CancellationToken cancellation = default);
}

public interface IPitchResultsLibraryProvider
{
    Task<IEnumerable<PitchResultsLibrary>> GetPitchResultsLibrary(CancellationToken cancellation = default);
}

public interface IBaseballHistoricalInsightsDataProvider
{
    Task<IEnumerable<HistoricalInsightsData>> GetHistoricalInsights(CancellationToken cancellation = default);

    Task<IEnumerable<HistoricalInsightsResult>> GetHistoricalInsightsResults(HistoricalInsightsQueryFilter filter, CancellationToken cancellation = default);
}

public interface IMediaPickerProvider
{
    Task<IEnumerable<MediaPickerMetricsResult>> GetMediaPickerMetrics(MediaPickerMetricsQueryFilter filter, CancellationToken cancellation = default);
}

public interface IPositionKeyStatsDataProvider
{
    /// <summary>
    /// Visibility takes no filter, while GetPositionKeyStats needs a PlayerKeyStatsQueryFilter.
    /// </summary>
    Task<PositionKeyStatsVisibilityResult> GetPositionKeyStatsVisibility(CancellationToken cancellation = default);
    Task<PlayerKeyStatsResult> GetPositionKeyStats(PlayerKeyStatsQueryFilter filter, CancellationToken cancellation = default);
}
