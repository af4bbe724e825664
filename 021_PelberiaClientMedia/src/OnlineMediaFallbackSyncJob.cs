namespace Pelberia.Client.Media;

public class OnlineMediaFallbackSyncJob : OnlineMediaSyncJob
{
    public Uri? FallbackUri { get; set; }
    public string? FallbackLocalPath { get; set; }

    public OnlineMediaFallbackSyncJob(Guid? id = null) : base(id)
    {
    }

    public override int GetJobIdentifier()
    {
        // FallbackUri is checked for null, like Uri in the base.
        return HashCode.Combine(base.GetJobIdentifier(), FallbackUri?.AbsoluteUri.GetHashCode() ?? 0);
    }
}
