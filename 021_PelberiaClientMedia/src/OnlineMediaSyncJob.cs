/*
 * Job for a URI and local path; jobs with equal absolute URIs share an identifier, falling back to
 * the job id when Uri is null.
 */
using System.IO;

namespace Pelberia.Client.Media;

public class OnlineMediaSyncJob : MediaSyncJob
{
    public Uri? Uri { get; set; }
    public string? LocalPath { get; set; }

    public override string[] CacheMediaPatterns => new[] { Path.GetFileName(LocalPath) };

    public OnlineMediaSyncJob(Guid? id = null) : base(id)
    {
    }

    public override int GetJobIdentifier()
    {
        return Uri != null ? Uri.AbsoluteUri.GetHashCode() : base.GetJobIdentifier();
    }
}
