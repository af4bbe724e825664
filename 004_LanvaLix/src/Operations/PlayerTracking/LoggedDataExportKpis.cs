using System;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Represents the KPIs generated per run in the player tracking system, containing various metrics related to possessions, shot attempts, and other relevant statistics.
/// </summary>
public class LoggedDataExportKpis : ApiEntity
{
    /// <summary>
    /// Game ID associated with the run.
    /// </summary>
    public string GameId { get; set; }
    
    /// <summary>
    /// Job ID of the Argos pipeline run that generated the data.
    /// </summary>
    public string ArgosJobId { get; set; }
    
    /// <summary>
    /// Total number of possessions in the CV run.
    /// </summary>
    public int TotalTouches { get; set; }
    
    /// <summary>
    /// Total number of chances logged in the CV run.
    /// </summary>
    public int TotalChances { get; set; }

    /// <summary>
    /// Total number of shot attempts logged in the CV run.
    /// </summary>
    public int TotalShotAttempts { get; set; }
    
    /// <summary>
    /// Total number of pelberia possessions in the CV run.
    /// </summary>
    public int TotalPelberiaTouches { get; set; }
    
    /// <summary>
    /// Total number of pelberia chances logged in the CV run.
    /// </summary>
    public int TotalPelberiaChances { get; set; }
    
    /// <summary>
    /// Total number of pelberia shot attempts logged in the CV run.
    /// </summary>
    public int TotalPelberiaShotAttempts { get; set; }

    /// <summary>
    /// Total number of possessions that were not matched with logged data.
    /// </summary>
    public int NotMatchedPelberiaTouches { get; set; }

    /// <summary>
    /// Total number of shot attempts that were not matched with logged data.
    /// </summary>
    public int NotMatchedPelberiaShots { get; set; }

    /// <summary>
    /// Total number of chances found in the CV model that don't have a possession ID.
    /// </summary>
    public int ChancesWithoutPossessionIds { get; set; }

    /// <summary>
    /// Total number of pelberia possessions in the annotated run.
    /// </summary>
    public int? AnnotatedTotalPelberiaTouches { get; set; }
    
    /// <summary>
    /// Total number of pelberia chances in the annotated run.
    /// </summary>
    public int? AnnotatedTotalPelberiaChances { get; set; }

    /// <summary>
    /// Total number of pelberia shot attempts in the annotated run.
    /// </summary>
    public int? AnnotatedTotalPelberiaShotAttempts { get; set; }

    /// <summary>
    /// Total number of possessions that were not matched with logged data in the annotated run.
    /// </summary>
    public int? AnnotatedNotMatchedPelberiaTouches { get; set; }

    /// <summary>
    /// Date and time when the possessions was created.
    /// </summary>
    public DateTime DateCreated { get; set; }
    
    /// <summary>
    /// 5 vs 5 metric, representing the percentage of possessions where the logged players match the CV data for both and defense and offense.
    /// </summary>
    public decimal? FiveVsFive { get; set; }
}
