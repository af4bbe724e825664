/*
 * Builds download URLs and API addresses for files and servers, and tells whether a ranged
 * download should stop. The first DownloadUrl overload reads the chunk API path, salt and key from
 * configuration and passes them to the second overload, which encrypts the remote path into the
 * query string.
 */
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.CalsaNix;
using Pelberia.VideoExpress.Services;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public static class DownloadExtensions
    {
        public static string DownloadUrl(this DownloadFile file, string server, string token, IConfigurationService config)
            => file.DownloadUrl(server + config.ChunkDownloadAPIPath, token, config.TransferSalt, config.TransferKey);

        public static string DownloadUrl(this DownloadFile file, string api, string token, string salt, string key)
        {
            // The encrypted path and the token are both URL-encoded so they survive as query
            // values.
            var remote = EncryptUtils.Encrypt(file.RemotePath, salt, key);
            remote = remote.UrlEncode();
            token = token.UrlEncode();

            var url = "http://" + api + "?token=" + token + "&filename=" + remote;

            return url;
        }

        /// <summary>
        /// Adds the token as an Authorization query parameter; a null URL gives an empty string.
        /// </summary>
        public static string DownloadUrl(this DownloadFile file, string token)
            => file.Url.AddAuthorization(token) ?? "";

        public static string DownloadUrl(this DownloadFile file) => file.Url;

        public static string DownloadApi(this DownloadServer server, IConfigurationService config)
        {
            if (!server.UseVE)
                return config.VideoExpressAPIUrl;

            return string.Format("http://{0}{1}",
                server,
                config.VideoExpressAPIPath);
        }

        /// <summary>
        /// A range counts as inactive once its job is cancelled or the range itself is paused.
        /// </summary>
        public static bool Inactive(this IDownloadRange file)
            => file.Job.CancellationToken.IsCancellationRequested ||
               file.Paused;
    }
}
