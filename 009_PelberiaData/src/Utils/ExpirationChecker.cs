/*
 * Measures the time since the last ResetTrackTime against an expiration span. Both the span and
 * the clock are delegates that are read again on every call, and the clock defaults to local
 * DateTime.Now.
 */
namespace Pelberia.Data.Utils;

public class ExpirationChecker
{
	private Func<TimeSpan> GetExpirationTime { get; }
	private Func<DateTime> GetCurrentTime    { get; }
	
	public TimeSpan Elapsed => GetCurrentTime() - TrackTime;

	/// <summary>
	/// Starting at MinValue makes Elapsed very large before the first reset, so IsExpired is true
	/// until ResetTrackTime is called.
	/// </summary>
	public DateTime TrackTime { get; private set; } = DateTime.MinValue;

	private ExpirationChecker(Func<TimeSpan> getExpirationTime, Func<DateTime> getCurrentTime)
	{
		GetExpirationTime = getExpirationTime ?? throw new ArgumentNullException(nameof(getExpirationTime));
		GetCurrentTime    = getCurrentTime    ?? throw new ArgumentNullException(nameof(getCurrentTime));
	}

	public static ExpirationChecker Create(Func<TimeSpan> getExpirationTime, Func<DateTime>? getCurrentTime = null) =>
		new(getExpirationTime, getCurrentTime ?? (() => DateTime.Now));

	public static ExpirationChecker Create(TimeSpan expirationTime, Func<DateTime>? getCurrentTime = null) =>
		Create(() => expirationTime, getCurrentTime);

	/// <summary>
	/// The comparison is strict, so an elapsed time exactly equal to the expiration is not yet
	/// expired.
	/// </summary>
	public bool IsExpired() => Elapsed > GetExpirationTime();

	public void ResetTrackTime() => TrackTime = GetCurrentTime();
}
