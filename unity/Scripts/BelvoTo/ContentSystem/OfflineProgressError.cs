namespace BelvoTo.ContentSystem
{
    /// <summary>What part of a space failed to download for offline use.</summary>
    public enum OfflineErrorType
    {
        Unknown,
        Space,
        Environment,
        Procedure,
        ContentFetching,
        ContentNotFound,
        MetaFetching,
        CharacterNotFound,
    }

    /// <summary>A failed offline download, by what failed.</summary>
    public class OfflineProgressError
    {
        public OfflineErrorType EContentType;

        public OfflineProgressError(OfflineErrorType contentType)
        {
            EContentType = contentType;
        }
    }
}
