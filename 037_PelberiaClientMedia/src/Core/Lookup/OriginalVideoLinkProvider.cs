/*
 * Stores each asset's original-video link as a JSON file at the path the injected path builder
 * gives, and reads, updates, deletes and enumerates those files. Writes, reads and deletes run
 * under a Polly retry of up to four attempts, waiting 0.1, 0.2 then 0.5 seconds between them;
 * failures are logged and turned into false, null or a plain return rather than thrown. UpdateLink
 * composes ReadLink and CreateOrUpdateLink into a read-modify-write.
 */
using Polly;
using Serilog;
using Pelberia.Client.Media.Core.Contracts;

namespace Pelberia.Client.Media.Core.Lookup
{
  public class OriginalVideoLinkProvider(ILocalStoragePathBuilder localStoragePathBuilder) :
    IOriginalVideoLinkProvider
  {
    /// <summary>
    /// Stamped onto every record written by CreateOrUpdateLink, overwriting whatever version the
    /// caller set.
    /// </summary>
    private const int CurrentLinkVersion = 2;

    public bool LinkExists(string assetId)
    {
      var filePath = localStoragePathBuilder.GetOriginalVideoLinkPath(assetId);

      return File.Exists(filePath);
    }

    public string[] GetAllLinkedAssets()
    {
      var rootPath = localStoragePathBuilder.GetRootPath();
      
      if (!Directory.Exists(rootPath))
      {
        return Array.Empty<string>();
      }
      
      // Searches the whole tree below the root for files named exactly "videolink" and returns the
      // folder path of each; a missing root yields an empty array instead of an exception.
      return Directory
        .GetFiles(rootPath, "videolink", SearchOption.AllDirectories)
        .Select(Path.GetDirectoryName)
        .ToArray()!;
    }

    public bool LinkVideoExists(string assetId)
    {
      // True only when a link record can be read and the video path it names exists on disk; an
      // unreadable link counts as absent.
      var link = ReadLink(assetId);

      if (link == null)
      {
        return false;
      }

      return File.Exists(link.OriginalVideoPath);
    }

    public bool CreateOrUpdateLink(string assetId, OriginalVideoLinkData data)
    {
      // Mutates the caller's object, so the passed instance keeps the new version after the call.
      data.Version = CurrentLinkVersion;
      
      var filePath = localStoragePathBuilder.GetOriginalVideoLinkPath(assetId);

      var result = Policy
        .Handle<Exception>()
        .WaitAndRetry(
          new[]
          {
            TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5)
          })
        .ExecuteAndCapture(() =>
        {
          var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
          // A lazy import's link is the first file of its asset's folder.
          Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
          File.WriteAllText(filePath, json);
        });

      // ExecuteAndCapture does not throw; once the fourth attempt fails, the final exception is
      // only available on the result.
      if (result.Outcome == OutcomeType.Successful)
      {
        return true;
      }

      // Here we know an attempt to create has failed
      // While this is something of a extreme case

      Log.Error(result.FinalException, "Failed to create original video link - {File}", (object)filePath);

      return false;
    }

    public OriginalVideoLinkData? ReadLink(string assetId)
    {
      var filePath = localStoragePathBuilder.GetOriginalVideoLinkPath(assetId);

      // Existence is checked once, before retries, so a file removed between attempts ends as a
      // logged failure returning null.
      if (!File.Exists(filePath))
      {
        return null;
      }

      var result = Policy
        .Handle<Exception>()
        .WaitAndRetry(
          new[]
          {
            TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5)
          })
        .ExecuteAndCapture(() =>
        {
          var data = File.ReadAllText(filePath);
          return Newtonsoft.Json.JsonConvert.DeserializeObject<OriginalVideoLinkData>(data)!;
        });
      
      if (result.Outcome == OutcomeType.Successful)
      {
        return result.Result;
      }
      
      // Here we know a read has failed

      Log.Error(result.FinalException, "Failed to read original video link - {File}", (object)filePath);

      return null;
    }

    public void DeleteLink(string assetId)
    {
      var filePath = localStoragePathBuilder.GetOriginalVideoLinkPath(assetId);
      
      var result = Policy
        .Handle<Exception>()
        .WaitAndRetry(
          new[]
          {
            TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.5)
          })
        .ExecuteAndCapture(() =>
        {
          // A missing file counts as a successful delete, so deleting twice is harmless.
          if (File.Exists(filePath))
          {
            File.Delete(filePath);
          }
        });

      if (result.Outcome == OutcomeType.Successful)
      {
        return;
      }
      
      // Here we know a delete has failed
      // Yet we still return void
      
      Log.Error(result.FinalException, "Failed to delete original video link - {File}", (object)filePath);
    }

    public void UpdateLink(string assetId, Action<OriginalVideoLinkData> changeFunc)
    {
      var entity = ReadLink(assetId);
      
      // A missing or unreadable link makes the update a no-op, and the change function is not
      // called.
      if (entity != null)
      {
        changeFunc.Invoke(entity);
        
        CreateOrUpdateLink(assetId, entity);
      }
    }
  }
}
