/*
 * Defines game tracker entities that hold a game's teams, schedule, jobs, progress and video
 * state, with subclasses for each sport. GameTracker is the base. BatballGameTracker adds pitch
 * chart flags and a chart ingestion result and is the base of the baseball and softball trackers.
 * BasketballGameTracker adds play counts, live flags and a game status. GameTrackerWorkflowFlags
 * repeats several of these flags keyed by game id and numeric id, and the small ref types hold the
 * job, player, logger and phase entries the tracker lists.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;
using LanvaLix.Baseball;
using LanvaLix.Security;

namespace LanvaLix.Operations;

/// <summary>
/// A flat set of flags that mirrors fields on GameTracker and BatballGameTracker, except that
/// HasCharts643 is a plain bool here while the tracker keeps a full Charts643IngestionResult.
/// </summary>
public class GameTrackerWorkflowFlags
{
    public string GameId { get; set; }
    public int GameIid { get; set; }
    
    public bool HasValidVideo { get; set; }
    public bool HaltedNotifications { get; set; }
    
    public bool HasAwayTeamPitchCharts { get; set; }
    public bool HasHomeTeamPitchCharts { get; set; }
    public bool HasIngestedCharts { get; set; }
    public bool HasCharts643 { get; set; }

    public bool SimultaneousLogging { get; set; }
}

/// <summary>
/// Adds nothing to BatballGameTracker; the empty constructor leaves baseball with a type of its
/// own.
/// </summary>
public class BaseballGameTracker : BatballGameTracker
{
    public BaseballGameTracker()
    {
    }
}

public class BasketballGameTracker : GameTracker
{
    public int PlayerMinutesAssignmentPriority { get; set; }

    public int PbpSubCount { get; set; }
    public int PbpTotalCount { get; set; }
    
    public bool P1Live { get; set; }
    public bool P2Live { get; set; }
    
    public OperationsGameStatus GameStatus { get; set;}

    /// <summary>
    /// Nullable, so a basketball tracker can have no preference set.
    /// </summary>
    public BralavanPreference? BralavanPreference { get; set; }
}

public class BatballGameTracker : GameTracker
{
    public bool HasAwayTeamPitchCharts { get; set; }
    public bool HasHomeTeamPitchCharts { get; set; }
    public bool HasIngestedCharts { get; set; }
    public int DoubleHeader { get; set; }
    /// <summary>
    /// Holds the full ingestion outcome, while the workflow flags keep only a yes or no for it.
    /// </summary>
    public Charts643IngestionResult Charts643Status { get; set; }
}

public class CameraLocation : BasicMoniker
{
    public uint CameraLocationId { get; set; }
    public DocumentRef Sport { get; set; }
}

/// <summary>
/// Outcome of a chart ingestion check: a status, any error strings, a message, the time of the last
/// check and whether ops were notified.
/// </summary>
public class Charts643IngestionResult
{
    public IngestionStatus Status { get; set; }
    public IEnumerable<string> Errors { get; set; }
    public string Message { get; set; }
    public DateTime LastCheck { get; set; }
    public bool IsOpsNotified { get; set; }
}

/// <summary>
/// Base entity for every sport-specific tracker here. There is no constructor, so arrays such as
/// Jobs, GamePlayersHome and AssetIds stay null until they are set.
/// </summary>
public class GameTracker : ApiEntity
{
    public TeamRef AwayTeam { get; set; }
    public BasicMonikerRef Competition { get; set; }
    public TeamRef HomeTeam { get; set; }
    public DateTime Date { get; set; }
    public MonikerRef League { get; set; }
    public string Name { get; set; }
    public BasicMonikerRef Season { get; set; }
    public DocumentRef Sport { get; set; }
    public BasicMonikerRef Venue { get; set; }
    /// <summary>
    /// Utc is held alongside Date and a TimeZone name; nothing here converts between them.
    /// </summary>
    public DateTime Utc { get; set; }
    public string TimeZone { get; set; }
    public GameStatus Status { get; set; }
    public GamePlayerRef[] GamePlayersHome { get; set; }
    public GamePlayerRef[] GamePlayersAway { get; set; }
    public JobRef[] Jobs { get; set; }
    public string[] EncodingProgress { get; set; }
    public string[] LoggingProgress { get; set; }
    public string EncodingStatus { get; set; }
    public string LoggingStatus { get; set; }
    public PLogger P1Logger { get; set; }
    public PLogger P2Logger { get; set; }
    public GameOwnerType GameOwnerType { get; set; }
    public DateTime? UploadedStart { get; set; }
    public string UploadedBy { get; set; }
    /// <summary>
    /// UploadedStart and UploadedPercent are nullable, so both can stay empty before any upload.
    /// </summary>
    public int? UploadedPercent { get; set; }
    public int Index { get; set; }
    public int Priority { get; set; }
    public DateTime? DueDate { get; set; }
    public string[] AssetIds { get; set; }
    public VideoSource VideoSource { get; set; }
    /// <summary>
    /// Marked obsolete; newer clients use the int CameraLocation below, which shares its name with
    /// the CameraLocation class but holds a number.
    /// </summary>
    [Obsolete("New clients should use CameraLocation")]
    public PitchCameraLocation PitchCameraLocation { get; set; }
    public int CameraLocation { get; set; }
    
    public bool HasValidVideo { get; set; }
    
    public bool HasVideoUploaded { get; set; }
    
    public bool HaltedNotifications { get; set; }
    
    public bool IsAwayTeamCustomer { get; set; }
    public bool IsHomeTeamCustomer { get; set; }
    
    public bool IsAwayTeamMultiAngle { get; set; }
    public bool IsHomeTeamMultiAngle { get; set; }
    
    public int LoggedEventCount { get; set; }
    
    public bool IsTrainingGame { get; set; }
    
    public GameValidationSummary GameValidationSummary { get; set; }
    
    public bool IsBralavanFeed { get; set; }

    public bool MissingVideo { get; set; }

    public DocumentRef LinkedGame { get; set; }

    public BoxScoreStatus BoxScoreStatus { get; set; }

    public bool NewWorkflowEngine { get; set; }

    public bool SimultaneousLogging { get; set; }
    
    /// <summary>
    /// Not initialized, so it is null until it is assigned.
    /// </summary>
    public List<PhaseState> CompletedPhases { get; set; }
}

/// <summary>
/// Reference to a job that adds its status, type, assignee and status history.
/// </summary>
public class JobRef : DocumentRef
{
    public JobStatus JobStatus { get; set; }
    public JobType JobType { get; set; }
    public UserRef Assignee { get; set; }
    public JobStatusChanged[] StatusUpdates { get; set; }

    /// <summary>
    /// MemberwiseClone copies each field, so the copy shares the same Assignee object and
    /// StatusUpdates array. Changing an element of that array through one reference shows in the
    /// other, while reassigning a property on the copy leaves the original unchanged.
    /// </summary>
    public JobRef CreateShallowCopy()
    {
        return (JobRef)this.MemberwiseClone();
    }
}

public class GamePlayerRef : DocumentRef
{
    public bool IsHome { get; set; }
}

/// <summary>
/// A logger reference with a clip count, used for the tracker's P1Logger and P2Logger slots.
/// </summary>
public class PLogger : BasicMonikerRef
{
    public int Clips { get; set; }
}

/// <summary>
/// Marks the time at which a logging phase appears in a tracker's completed phases.
/// </summary>
public class PhaseState
{
    public DateTime Timestamp { get; set; }
    public LoggingPhase Phase { get; set; }
}

public class SoftballGameTracker : BatballGameTracker
{
    public SoftballGameTracker()
    {
    }
}

/// <summary>
/// JobType is nullable, so the request can leave it out.
/// </summary>
public class UpdateLoggedEventsCountRequest
{
    public UpdateLoggedEventsCountOperation Operation { get; set; }
    public JobType? JobType { get; set; }
}
