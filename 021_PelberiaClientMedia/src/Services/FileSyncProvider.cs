/*
 * Base for providers that sync a job to a local file: the download goes into a per-job temp file
 * under TempPath and ends at a destination under RootPath. GetPathForJob supplies the job's
 * relative or rooted path. GetFileDestination and GetTempFileLocation check that path and create
 * the folders they need, so both can throw InvalidDataException. Exists looks at the destination
 * file, and RevertInternal deletes both files.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Exceptions;
using Pelberia.Client.Media.Sync.Services;

namespace Pelberia.Client.Media.Services;

public abstract class FileSyncProvider<TJob> : MediaSyncProviderBase<TJob> where TJob : OnlineMediaSyncJob
{
    public string RootPath { get; }
    internal string TempPath { get; }
    public ILogDownloadStatService LogDownloadStatService { get; }

    /// <summary>
    /// logDownloadStatService must not be null; rootPath and tempPath are stored unchecked and only
    /// used later by Path.Combine and the folder checks.
    /// </summary>
    protected FileSyncProvider(string rootPath, string tempPath, ILogDownloadStatService logDownloadStatService, IMediaFileAnalyzer mediaFileAnalyzer)
        : base(mediaFileAnalyzer)
    {
        RootPath = rootPath;
        TempPath = tempPath;
        LogDownloadStatService = logDownloadStatService ?? throw new ArgumentNullException(nameof(logDownloadStatService));
    }

    /// <summary>
    /// Goes through GetFileDestination, so checking whether the file exists can also create
    /// RootPath or the job's folder.
    /// </summary>
    protected override Task<bool> Exists(TJob job)
    {
        return Task.FromResult(File.Exists(GetFileDestination(job)));
    }

    protected string GetFileDestination(TJob job)
    {
        var jobPath = GetPathForJob(job);

        // Uses ">= 0", so an invalid character at any position, including index 0, is caught by this check.
        if (jobPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            throw new InvalidDataException("Path to file not valid");

        var filename = Path.GetFileName(jobPath);
        if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            throw new InvalidDataException("Path to file not valid");

        // A rooted job path is used as it is and ignores RootPath; its folder is made as RootPath is below.
        if (!string.IsNullOrEmpty(jobPath) && Path.IsPathRooted(jobPath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(jobPath)!);
            return jobPath;
        }
        
        // A relative path such as "videos/a.mp4" ends up under RootPath; only RootPath itself is
        // created here, not any subfolder named in the job path.
        var rl = Path.Combine(RootPath, jobPath);
        if (!Directory.Exists(RootPath))
            Directory.CreateDirectory(RootPath);

        return rl;
    }

    protected string GetTempFileLocation(TJob job)
    {
        var filename = Path.GetFileName(GetPathForJob(job));
        // Adds the hash of the job id without a leading '-', so "a.mp4" with hash -421 becomes
        // "a.mp4_421.tmp". Each caller computes this name again, so it relies on the id hashing
        // the same way on every call.
        filename = filename + "_" + job.Id.GetHashCode().ToString().TrimStart('-') + ".tmp";

        // since file is on remote place, it could come with weird name and simple random selection of temp file name could not work

        if (filename.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            throw new InvalidDataException("Path to file not valid");

        if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            throw new InvalidDataException("Path to file not valid");

        if (!string.IsNullOrEmpty(filename) && Path.IsPathRooted(filename)) return filename;

        if (!Directory.Exists(TempPath))
            Directory.CreateDirectory(TempPath);

        return Path.Combine(TempPath, filename);
    }

    /// <summary>
    /// Subclasses override this to pick another path; the fallback provider switches to
    /// FallbackLocalPath.
    /// </summary>
    protected virtual string GetPathForJob(TJob job) => job.LocalPath;

    protected override Task RevertInternal(TJob job)
    {
        // A failed deletion is swallowed for each file on its own, so a locked temp file does not
        // stop the destination file from being deleted.
        Action<string> deletePath = path =>
        {
            try
            {
                if (File.Exists(path)) File.Delete(path);
            }
            catch { /* no big deal */ }
        };

        // The catch does not cover path checks: an invalid job path throws here before anything is
        // deleted.
        var tempPath = GetTempFileLocation(job);
        deletePath(tempPath);

        var filePath = GetFileDestination(job);
        deletePath(filePath);

        return Task.FromResult(1);
    }
}
