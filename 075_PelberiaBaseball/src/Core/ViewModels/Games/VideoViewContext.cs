using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Core.ViewModels.Games;

/// <summary>
/// Represents the scenario context used to populate video compare data.
/// </summary>
public sealed class VideoViewContext
{
    /// <summary>
    /// Gets the practice session type when the context is <see cref="VideoViewContextMode.Practice"/>.
    /// </summary>
    public PracticeSessionType PracticeType { get; private set; }

    /// <summary>
    /// Gets the current video view context mode.
    /// </summary>
    public VideoViewContextMode Mode { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the current context is single-game.
    /// </summary>
    public bool IsSingleGame => Mode == VideoViewContextMode.SingleGame;

    /// <summary>
    /// Gets a value indicating whether the current context is practice.
    /// </summary>
    public bool IsPractice => Mode == VideoViewContextMode.Practice;

    /// <summary>
    /// Gets a value indicating whether the current context is multi-game.
    /// </summary>
    public bool IsMultiGame => Mode == VideoViewContextMode.MultiGame;

    /// <summary>
    /// Gets a value indicating whether the current context is reports.
    /// </summary>
    public bool IsReports => Mode == VideoViewContextMode.Reports;

    /// <summary>
    /// Gets a value indicating whether the current context is multi-practice.
    /// </summary>
    public bool IsMultiPractice => Mode == VideoViewContextMode.MultiPractice;

    /// <summary>
    /// Resets the context to the unknown state.
    /// </summary>
    public void Reset()
    {
        // Mode and practice type are reset together so a stale practice type never outlives its
        // mode.
        Mode = VideoViewContextMode.Unknown;
        // Batting is the neutral default, matching the SetContext default and the fallback used
        // when no practice game is current.
        PracticeType = PracticeSessionType.BattingPractice;
    }

    /// <summary>
    /// Sets the context using the specified mode and practice type.
    /// </summary>
    /// <param name="mode">Video view mode to apply.</param>
    /// <param name="practiceType">Practice type used when mode is practice (or multi practice for report walk-off practice mode).</param>
    public void SetContext(VideoViewContextMode mode, PracticeSessionType practiceType = PracticeSessionType.BattingPractice)
    {
        Mode = mode;
        // Stored for every mode; callers pass Batting when the mode is not practice, so
        // PracticeType is only meaningful for practice modes.
        PracticeType = practiceType;
    }
}
