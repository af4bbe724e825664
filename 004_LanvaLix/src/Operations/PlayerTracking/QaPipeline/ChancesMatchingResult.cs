#nullable disable
using System;
using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerTracking.QaPipeline;

/// <summary>
/// Represents the result of matching chances against logged chances.
/// </summary>
public class ChancesMatchingResult
{
    /// <summary>
    /// Represents the run ID for the chances matching operation.
    /// </summary>
    public string RunId { get; set; }
    /// <summary>
    /// Represents a collection of chance matching results.
    /// </summary>
    public List<ChanceMatchingResult> Matching { get; set; }
}

/// <summary>
/// Pairs one logged chance with one CV chance. Either side may be null when a chance has no match.
/// </summary>
public class ChanceMatchingResult
{
    /// <summary>
    /// This is the chance as the logger recorded it. Its Clock value is the middle point of the
    /// chance in milliseconds.
    /// </summary>
    public ChanceMatchingLoggedChance LoggedChance { get; set; }
    /// <summary>
    /// This is the chance the CV side found. Its frame range, wall clock range and game clock range
    /// describe the same span of play.
    /// </summary>
    public ChanceMatchingCvChance CvChance { get; set; }
}

/// <summary>
/// Represents chance matching maintained in a chance logger. 
/// </summary>
public class ChanceMatchingLoggedChance
{
    /// <summary>
    /// Represents the chance ID of the logged chance.
    /// </summary>
    public string ChanceId { get; set; }
    /// <summary>
    /// Represents the user ID of the person who logged the chance.
    /// </summary>
    public string ChanceUserId { get; set; }
    /// <summary>
    /// Represents the user ID of the person who created the chance.
    /// </summary>
    public string ChanceCreatorId { get; set; }
    /// <summary>
    /// Represents how the chance starts.
    /// </summary>
    public string StartType { get; set; }
    
    /// <summary>
    /// Represents the outcomes of the chance.
    /// </summary>
    public string[] Outcomes { get; set; }
    /// <summary>
    /// Represents the description of the chance.
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// Represents the period of the chance.
    /// If using a regular game clock, this would be 0.
    /// If using a moving game clock, this would be the same value as the CvChance's period index.
    /// </summary>
    public int Period { get; set; }
    /// <summary>
    /// Represents the clock of the chance in milliseconds.
    /// Since a chance is a span of time, we want to normalize things for the location or clip creation using the average (middle point or midrange).
    /// </summary>
    public int Clock { get; set; }
    /// <summary>
    /// Represents whether the chance is valid.
    /// If true, the chance is official and should be counted.
    /// </summary>
    public bool IsValid { get; set; }
}
    
/// <summary>
/// Represents matching of a CV chance by an algorithm that matches logged chances to CV chance.
/// </summary>
public class ChanceMatchingCvChance
{
    /// <summary>
    /// Represents the team index that possesses the ball for the CV chance.
    /// Represents the team index that starts on the right side of the court for the logged chance.
    /// </summary>
    public int TeamIndex { get; set; }
    /// <summary>
    /// Represents the starting frame index of the chance based on the video file.
    /// </summary>
    public int FrameIndexStart { get; set; }
    /// <summary>
    /// Represents the ending frame index of the chance based on the video file.
    /// </summary>
    public int FrameIndexEnd { get; set; }
    /// <summary>
    /// Represents the starting wall clock of the chance based on the video file.
    /// Represents the earliest UTC local time for the logged chance.
    /// </summary>
    public DateTime? WallClockStart { get; set; }
    /// <summary>
    /// Represents the ending wall clock of the chance based on the video file.
    /// Represents the latest UTC local time for the logged chance.
    /// </summary>
    public DateTime? WallClockEnd { get; set; }
    /// <summary>
    /// Represents the starting game clock for the logged chance.
    /// </summary>
    public TimeSpan GameClockStart { get; set; }
    /// <summary>
    /// Represents the ending game clock for the logged chance.
    /// </summary>
    public TimeSpan GameClockEnd { get; set; }
}
