/*
 * Writes objects as JSON into new files under a root folder and reads them back from a given path.
 * Serialize returns the full path of the file it wrote. The root falls back to the system temp
 * folder when it is null or empty. Subclasses may override how files are named.
 */
using System.IO;
using Newtonsoft.Json;
using Pelberia.Client.Communication.Interfaces;

namespace Pelberia.Client.Communication.Services
{
  public abstract class CommServiceDataProcessorBase : ICommServiceDataProcessor
  {
    private readonly string _contentSharingRoot;

    protected CommServiceDataProcessorBase(string contentSharingRoot = null)
    {
      this._contentSharingRoot = contentSharingRoot;
      if (string.IsNullOrEmpty(this._contentSharingRoot))
        this._contentSharingRoot = Path.GetTempPath();
    }

    /// <summary>
    /// The default name is a fresh GUID with no extension, so each call gets a distinct file.
    /// </summary>
    protected virtual string GetFileName()
    {
      return System.Guid.NewGuid().ToString();
    }

    public string Serialize<T>(T item)
    {
      var filePath = Path.Combine(_contentSharingRoot, GetFileName());
      // CreateText overwrites any existing file with the same path.
      using (var file = File.CreateText(filePath))
      {
        var serializer = JsonSerializer.Create(new JsonSerializerSettings());
        serializer.Serialize(file, item);
      }
      return filePath;
    }

    public T Deserialize<T>(string fileLocation) where T : class
    {
      var serializer = new JsonSerializer();
      // The as cast returns null, rather than throwing, if the deserialized value is not a T.
      using (var file = File.OpenText(fileLocation))
        return serializer.Deserialize(file, typeof(T)) as T;
    }
  }
}
