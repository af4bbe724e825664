/*
 * Computes playback speeds for fast-forward, rewind, slow motion and the session toggles from one
 * fixed list of supported rates. All methods are static and keep no state. Callers pass the
 * current rate, plus a session preferred rate where needed, and apply the result themselves.
 * Fast-forward and rewind stay on the last rate in their range, while slow motion wraps back to
 * speed 1.
 */
using System.Collections.Immutable;

namespace Pelberia.Editor.Service.Playback;

public static class PlaybackRateStateManager
{
    public const double DefaultForwardRate = 1;
    public const double DefaultBackwardRate = -1;

    public static readonly ImmutableList<double> SupportedPlaybackRates = ImmutableList.Create(
        -6d,
        -3d,
        -2d,
        -1.0,
        -0.5,
        -0.25,
        0,
        0.25,
        0.50,
        1d,
        2d,
        3d,
        6d);

    #region Forward Rate

    /// <summary>
    /// Returns the next rate at or above 1 that exceeds the input, or else the input itself: 2
    /// gives 3, 0.5 gives 1, and 6 stays 6.
    /// </summary>
    public static double GetNextFastForward(double rate)
    {
        return SupportedPlaybackRates
            .Where(r => r >= 1)
            .OrderBy(r => r)
            .SkipWhile(r => r <= rate)
            .FirstOrDefault(rate);
    }

    #endregion

    #region Reverse Rate

    public static double GetNextRewind(double rate)
    {
        return SupportedPlaybackRates
            .Where(r => r <= -1)
            .OrderByDescending(r => r)
            .SkipWhile(r => r >= rate)
            .FirstOrDefault(rate);
    }

    #endregion

    /// <summary>
    /// Both directions step toward zero, either 0.5 then 0.25 or -0.5 then -0.25. An input outside
    /// the slow ranges, such as 2 or -3, gets the first step.
    /// </summary>
    public static double GetNextSlowMotion(double rate)
    {
        var rates = (rate > 0 ? SupportedPlaybackRates
                .Where(r => r > 0 && r < 1)
                .OrderByDescending(r => r) :
            SupportedPlaybackRates
                .Where(r => r > -1 && r < 0)).ToList();

        rates = (rate > 0 && rate < 1
            ? rates.SkipWhile(r => Math.Abs(r - rate) < 0.01 || r > rate)
            : rate > -1 && rate < 0
                ? rates.SkipWhile(r => Math.Abs(r - rate) < 0.01 || r < rate)
                : rates).ToList();

        // Past the last step the list is empty and the result is 1, even in reverse: -0.25 gives
        // 1.
        return rates.FirstOrDefault(1);
    }

    public static double GetNextRate(bool isIncrement, double currentRate, bool isPaused)
    {
        return isIncrement
            ? GetNextFastForward(currentRate, isPaused)
            : GetNextRewind(currentRate, isPaused);
    }

    #region Step Rate Toggle (FFx & Rewx)

    /// <summary>
    /// Fast-forward counts as engaged only above 1, but rewind counts as engaged already at -1.
    /// </summary>
    public static bool IsFastForwardSessionRateEngaged(double rate) => rate > 1;

    public static bool IsRewindSessionRateEngaged(double rate) => rate <= -1;

    public static double GetToggledSessionForwardRate(double currentRate, double sessionPreferredRate)
    {
        return GetToggledSessionRate(currentRate, sessionPreferredRate,
            IsFastForwardSessionRateEngaged, GetNextFastForward(DefaultForwardRate));
    }

    public static double GetToggledSessionReverseRate(double currentRate, double sessionPreferredRate)
    {
        return GetToggledSessionRate(currentRate, sessionPreferredRate,
            IsRewindSessionRateEngaged, DefaultBackwardRate);
    }

    /// <summary>
    /// An engaged rate toggles off to 1. Otherwise an engaged preference is reused, or else the
    /// default: toggling forward from 1 with preference 0 gives 2.
    /// </summary>
    private static double GetToggledSessionRate(
        double currentRate, double sessionPreferredRate,
        Func<double, bool> isSessionRateEngaged, double defaultEngagedRate)
    {
        if (isSessionRateEngaged(currentRate))
            return DefaultForwardRate;

        if (isSessionRateEngaged(sessionPreferredRate))
            return sessionPreferredRate;

        return defaultEngagedRate;
    }

    #endregion

    public static bool IsSessionPersistedPlaybackRate(double rate)
    {
        return !rate.NearEquals(0.0);
    }

    public static double GetSessionForwardRateForClipTransition(double preferredRate)
    {
        return preferredRate > 0 ? preferredRate : DefaultForwardRate;
    }

    public static double GetSessionBackwardRateForClipTransition(double preferredRate)
    {
        return preferredRate < 0 ? preferredRate : DefaultBackwardRate;
    }

    /// <summary>
    /// When paused, any rate below 1 jumps to 2. When playing, only negative rates do, so 0.5 steps
    /// to 1.
    /// </summary>
    private static double GetNextFastForward(double currentRate, bool isPaused)
    {
        return isPaused
            ? currentRate switch
            {
                < 0 => GetNextFastForward(DefaultForwardRate),
                >= 1 => GetNextFastForward(currentRate),
                _ => GetNextFastForward(DefaultForwardRate)
            }
            : currentRate switch
            {
                < 0 => GetNextFastForward(DefaultForwardRate),
                _ => GetNextFastForward(currentRate)
            };
    }

    /// <summary>
    /// Whether paused or playing, any rate above -1 lands on -1; for example, 2 gives -1.
    /// </summary>
    private static double GetNextRewind(double currentRate, bool isPaused)
    {
        return isPaused
            ? currentRate switch
            {
                > 0 => DefaultBackwardRate,
                <= -1 => GetNextRewind(currentRate),
                _ => DefaultBackwardRate
            }
            : GetNextRewind(currentRate);
    }
}
