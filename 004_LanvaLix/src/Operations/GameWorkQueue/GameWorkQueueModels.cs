/*
 * Defines the data shapes for a game work queue: a filter for searching games, search results
 * grouped into titled units of jobs, logger activity records, and a request to update one job.
 * Jobs come in two parallel families. The search-side types derive from the light
 * GameWorkQueueSearchUnitJob and the unit-side types derive from the full Job. Both families have
 * the same nine subclasses, which add either string-keyed activity counts with a last-activity
 * time or a single activity count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Newtonsoft.Json;
using LanvaLix.Payroll;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Operations.GameWorkQueue
{
    /// <summary>
    /// One action by a logger on a game: who acted and when, the game, job and sport, where the
    /// action came from, and its type, payload, category, modifier and asset reference.
    /// </summary>
    public class GameWorkQueueLoggerTracking
    {
        public UserRef Logger { get; set; }

        public DateTime Timestamp { get; set; }

        public GameRef Game { get; set; }

        public JobRef Job { get; set; }

        public DocumentRef Sport { get; set; }


        public LoggerTrackingSource Source { get; set; }

        public LoggerTrackingActionType ActionType { get; set; }

        public LoggerTrackingActionPayload ActionPayload { get; set; }

        public LoggerTrackingActionCategory ActionCategory { get; set; }

        public LoggerTrackingActionModifier ActionModifier { get; set; }

        public LoggerTrackingAssetReference AssetReference { get; set; }
    }

    /// <summary>
    /// Filter criteria for a work queue search. Single ids sit beside id arrays, for example
    /// LeagueId beside LeagueIds, and there are both required and excluded lists for job types and
    /// statuses. Each of these is a separate field that this class does not reconcile.
    /// </summary>
    public class GameWorkQueueQueryFilter
    {
        public bool IncludeDeleted { get; set; }

        public bool IncludeLoggers { get; set; }

        public string GameId { get; set; }

        public string ChainId { get; set; }

        public string[] SportIds { get; set; }

        public string SeasonId { get; set; }

        public string LeagueId { get; set; }

        public string LoggerId { get; set; }

        public string[] LeagueIds { get; set; }

        public string[] CompetitionIds { get; set; }

        public JobType[] JobTypes { get; set; }

        public JobStatus[] JobStatuses { get; set; }

        public JobStatus[] ExcludedJobStatuses { get; set; }

        public string[] Datacenters { get; set; }

        public JobHandlerType[] JobHandlerTypes { get; set; }

        public bool TrainingGames { get; set; }

        /// <summary>
        /// Skip and Take are nullable, so paging can be left unset, unlike the plain ints in
        /// GetGameTrackersWorkflowFlagsRequest.
        /// </summary>
        public int? Skip { get; set; }
        public int? Take { get; set; }

        public SortModel[] Sort { get; set; }

        public JobType[] ExcludedJobTypes { get; set; }

        public JobType[] RequiredJobTypes { get; set; }

        /// <summary>
        /// A jagged array that holds several lists of job types, kept apart from the flat
        /// RequiredJobTypes.
        /// </summary>
        public JobType[][] RequiredJobTypesLists { get; set; }

        /// <summary>
        /// Nothing here links StartDate, EndDate, DateInterval and TzShortName, so any combination
        /// of them can be set.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateInterval? DateInterval { get; set; }

        public string TzShortName { get; set; }

        public VideoAssetType[] VideoSourceTypes { get; set; }

        public AssetCountType? AssetCountType { get; set; }

        public FilterContextFilter FilterContextFilter { get; set; }
        public string[] ChainTemplateIds { get; set; }
    }

    /// <summary>
    /// Scope filters given by ids. Seasons use int iids, while every other scope uses string ids.
    /// </summary>
    public class FilterContextFilter 
    {
        public string[] FilterContextIds { get; set; }

        public string[] LeagueIds { get; set; }

        public string[] CompetitionIds { get; set; }

        public int[] SeasonIids { get; set; }

        public string[] ConferenceIds { get; set; }

        public string[] DivisionIds { get; set; }
    }

    public class GameWorkQueueSearchItem : ApiEntity
    {
        public Game Game { get; set; }
        public bool IsCustomerGame { get; set; }
        public BasicMonikerRef JobChain { get; set; }
        public int Priority { get; set; }
        public DateTime Deadline { get; set; }
        public bool HasPendingChanges { get; set; }
        public GameWorkQueueSearchUnit[] Units { get; set; }
        public int? ErrorCount { get; set; }
        public DateTime? ElapsedTime { get; set; }
        /// <summary>
        /// A collection expression starts this as an empty list, so it is non-null after
        /// construction unless it is set to null later.
        /// </summary>
        public List<AssetMetadata> LoggedVideoAssets { get; set; } = [];
        
    }

    /// <summary>
    /// Identifies a logged video asset by record id, asset id and asset type.
    /// </summary>
    public class AssetMetadata
    {
        public string Id { get; set; }
        public string AssetId { get; set; }
        public VideoAssetType AssetType { get; set; }
    }

    public class GameWorkQueueSearchUnit
    {
        public string Title { get; set; }
        public GameWorkQueueSearchUnitJob[] Jobs { get; set; }
    }

    /// <summary>
    /// Base of the search-side job types, carrying assignee, status history and per-logger
    /// durations.
    /// </summary>
    public class GameWorkQueueSearchUnitJob
    {
        public GameWorkQueueSearchUnitJobAssignee Assignee { get; set; }
        public string Id { get; set; }
        public JobType JobType { get; set; }
        public JobStatus Status { get; set; }
        public GameWorkQueueSearchUnitJobStatusUpdate[] StatusUpdates { get; set; }
        public List<LoggerDuration> LoggersDurations { get; set; }
    }

    /// <summary>
    /// Extends DocumentRef with the assignee's last name, first name and username.
    /// </summary>
    public class GameWorkQueueSearchUnitJobAssignee : DocumentRef
    {
        public string Last { get; set; }
        public string First { get; set; }
        public string Username { get; set; }
    }

    /// <summary>
    /// One status change on a job: the new status, when it was made, an ordinal and the assignee at
    /// that time.
    /// </summary>
    public class GameWorkQueueSearchUnitJobStatusUpdate
    {
        public JobStatus NewStatus { get; set; }
        public DateTime Updated { get; set; }
        public int Ordinal { get; set; }
        public UserRef Assignee { get; set; }
    }

    /// <summary>
    /// Adds string-keyed activity counts, the last activity time and a nullable auto-pass flag.
    /// </summary>
    public class GameWorkQueueSearchUnitGameStateValidationJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
        public bool? AutoPassValidation { get; set; }
    }

    /// <summary>
    /// Has the same fields as the game state variant, but without the auto-pass flag. The P1, P1_5,
    /// P2, P3 and Cvqa logging jobs below share this shape, and only their type names tell them
    /// apart.
    /// </summary>
    public class GameWorkQueueSearchUnitPitchTypeValidationJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueSearchUnitP1LoggingJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueSearchUnitP1_5LoggingJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueSearchUnitP2LoggingJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueSearchUnitP3LoggingJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueSearchUnitCvqaLoggingJob : GameWorkQueueSearchUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    /// <summary>
    /// Conflict resolution and lineup validation jobs keep one int total instead of a per-key
    /// dictionary.
    /// </summary>
    public class GameWorkQueueSearchUnitConflictResolutionJob : GameWorkQueueSearchUnitJob
    {
        public int ActivityCount { get; set; }
    }

    public class GameWorkQueueSearchUnitLineupValidationJob : GameWorkQueueSearchUnitJob
    {
        public int ActivityCount { get; set; }
    }

    /// <summary>
    /// The unit-side counterpart of GameWorkQueueSearchUnit, holding full Job objects.
    /// </summary>
    public class GameWorkQueueUnit
    {
        public string Title { get; set; }
        public GameWorkQueueUnitJob[] Jobs { get; set; }
    }

    /// <summary>
    /// Base of the unit-side job types: a full Job plus per-logger durations. The subclasses below
    /// match the search-side ones one for one.
    /// </summary>
    public class GameWorkQueueUnitJob : Job
    {
        public List<LoggerDuration> LoggersDurations { get; set; }
    }

    /// <summary>
    /// Adds the same three fields as GameWorkQueueSearchUnitGameStateValidationJob.
    /// </summary>
    public class GameWorkQueueUnitGameStateValidationJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
        public bool? AutoPassValidation { get; set; }
    }

    public class GameWorkQueueUnitPitchTypeValidationJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueUnitP1LoggingJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueUnitP1_5LoggingJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueUnitP2LoggingJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueUnitP3LoggingJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    public class GameWorkQueueUnitCvqaLoggingJob : GameWorkQueueUnitJob
    {
        public Dictionary<string, int> ActivityCounts { get; set; }
        public DateTime? LastActivity { get; set; }
    }

    /// <summary>
    /// As on the search side, these last two hold a single ActivityCount.
    /// </summary>
    public class GameWorkQueueUnitConflictResolutionJob : GameWorkQueueUnitJob
    {
        public int ActivityCount { get; set; }
    }

    public class GameWorkQueueUnitLineupValidationJob : GameWorkQueueUnitJob
    {
        public int ActivityCount { get; set; }
    }

    /// <summary>
    /// Asks for one job's assignee, status or both to change. The Required attribute applies only
    /// to JobId.
    /// </summary>
    public class JobUpdateRequest
    {
        [Required]
        public string JobId { get; set; }

        public UserRef NewAssignee { get; set; }

        /// <summary>
        /// Nullable, so a request can carry a new assignee without a new status.
        /// </summary>
        public JobStatus? NewStatus { get; set; }

        /// <summary>
        /// Defaults to true instead of the usual bool default of false, so a request that leaves it
        /// out, whether in an object initializer or in JSON given to Newtonsoft, keeps it true.
        /// </summary>
        public bool IgnoreNull { get; set; } = true;
    }

}
