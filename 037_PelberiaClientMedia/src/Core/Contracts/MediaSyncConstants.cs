/*
 * Fixed upload tuning values: four concurrent uploads and 5 MiB chunks.
 */
namespace Pelberia.Client.Media.Core.Contracts
{
  public static class MediaSyncConstants
  {
    public static readonly int ConcurrentUploads = 4;
    public static readonly int ChunkSize = 5242880;
  }
}
