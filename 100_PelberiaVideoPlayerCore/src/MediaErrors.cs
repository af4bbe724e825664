/*
 * Codes that classify why media failed; they reach MediaFailedDelegate handlers as the reason.
 * Zero is Unknown, which is the enum default.
 */
namespace Pelberia.VideoPlayer.Core
{
    #region enum MediaErrors

    public enum MediaErrors
    {
        Unknown = 0,
        Timeout = 1,
        NetworkError = 2,
        RequestErrorMediaNotFound = 3,
        RequestErrorOther = 4,
        CacheDownloadFailedOutOfDiskSpace = 5,
        CacheDownloadFailedOther = 6
    }

    #endregion enum MediaErrors
}
