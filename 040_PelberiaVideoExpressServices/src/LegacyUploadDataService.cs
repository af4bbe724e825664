/*
 * Wraps the upload web calls. Most go to the main API as GET query strings that carry the user's
 * URL-encoded token. The per-file calls go through DoMethodRequest against the download server API
 * with name/value argument pairs. Responses become integer ids, mapped model lists or success
 * flags, and a failed call yields null or false rather than an exception. The upload process calls
 * them in this order: GetFiles, GetParts, PutChunk, and Complete for each chunk, then Complete for
 * the file, posting UpdateProgress after chunks and at the end.
 */
using Newtonsoft.Json.Linq;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Pelberia.VideoExpress.Services
{
    public class LegacyUploadDataService : ILegacyUploadDataService
    {
        /// <summary>
        /// Lets only one ResetTransfer request from this instance be in flight at a time.
        /// </summary>
        private readonly SemaphoreSlim ResetLock = new SemaphoreSlim(1);

        private readonly IConfigurationService _configurationService;
        private readonly IUserService _userService;
        private readonly IWebServiceClient _webClient;
        /// <summary>
        /// Marker type: GetTypeName turns it into an empty result type name for calls that return
        /// nothing.
        /// </summary>
        private class Void { }

        public LegacyUploadDataService(IConfigurationService configurationService, IUserService userService, IWebServiceClient webClient)
        {
            _configurationService = configurationService;
            _userService = userService;
            _webClient = webClient;
            // Tokens are left unredacted only when AppVersion is exactly "Local".
            webClient.RedactTokens = _configurationService.AppVersion != "Local";
        }

        public async Task<int?> CreateNonGameUpload(string uploadName)
        {
            string url = _configurationService.MainAPIUrl + "/CreateNonGame";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            // The upload name is URL encoded, like the token.
            url += "&uploadName=" + HttpUtility.UrlEncode(uploadName);
            // The response text is parsed as an integer id with invariant culture; a failed call
            // or non-numeric text gives null.
            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResultOfString", true);
            if (webRes.Success)
                if (int.TryParse(webRes.Response, NumberStyles.Number, CultureInfo.InvariantCulture, out int res))
                    return res;
            return null;
        }

        public async Task<bool> RemoveUpload(int uploadJobID)
        {
            string url = _configurationService.MainAPIUrl + "/CancelUpload";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iUploadJobID=" + uploadJobID.ToString();
            var res = await _webClient.DoGetRequest(url, "PelberiaWebResult", true);
            return res.Success;
        }

        public async Task<UploadDestination> GetUploadDestination(int gameID)
        {
            string url = _configurationService.MainAPIUrl + "/GetUploadSettings4";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID.ToString();
            var jres = await _webClient.DoGetRequest(url, "PelberiaWebResultOfString", true);
            if (jres.Success)
            {
                // The response is table text parsed into rows and mapped; only the first row is
                // returned, and there is null when there are no rows or the call failed.
                var res = GenericMapper.Map<UploadDestination>(TableParser.ParseTableResult(jres.Response));
                if (res.Count > 0)
                    return res.First();
            }
            return null;
        }

        public async Task<int?> CreateDataUpload(int gameID, string server, string path)
        {
            string url = _configurationService.MainAPIUrl + "/StartGameDataUpload2";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID.ToString();
            url += "&strDestination=" + server;
            url += "&strPath=" + path;
            url += "&strVersion=" + _configurationService.BuildAppVersion;
            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResultOfString", true);
            if (webRes.Success)
                if (int.TryParse(webRes.Response, NumberStyles.Number, CultureInfo.InvariantCulture, out int res))
                    return res;
            return null;
        }

        public async Task<int?> CreateRosterUpload(int gameID, string server, string path)
        {
            string url = _configurationService.MainAPIUrl + "/StartGameRosterUpload";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID.ToString();
            url += "&strDestination=" + server;
            url += "&strPath=" + path;
            url += "&strVersion=" + _configurationService.BuildAppVersion;

            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResultOfString", true);
            if (webRes.Success)
                if (int.TryParse(webRes.Response, NumberStyles.Number, CultureInfo.InvariantCulture, out int res))
                    return res;
            return null;
        }

        public async Task<int?> CreateVideoUpload(int gameID, bool isHD, bool isTV, string commentText, string server, string path, bool rip)
        {
            string url = _configurationService.MainAPIUrl;
            url += "/StartUpload4";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iGameID=" + gameID.ToString();
            // The booleans are sent as numbers: HD gives iQuality=1 and TV gives iSource=1,
            // otherwise 0.
            url += "&iQuality=" + (isHD ? 1 : 0).ToString();
            url += "&iSource=" + (isTV ? 1 : 0).ToString();
            url += "&strComment=" + HttpUtility.UrlEncode(commentText);
            url += "&strDestination=" + server;
            url += "&strPath=" + path;
            url += "&strVersion=" + _configurationService.BuildAppVersion;
            // bool.ToString produces "True" or "False" in the query.
            url += "&bRip=" + rip.ToString();
            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResultOfString", true);
            if (webRes.Success)
            {
                // The TryParse result is not checked, and res is 0 when parsing fails, so a
                // successful call whose response is not numeric returns 0 rather than null.
                int.TryParse(webRes.Response, NumberStyles.Number, CultureInfo.InvariantCulture, out int res);
                return res;
            }
            return null;
        }

        public async Task<int?> AddUploadFile(int uploadJobID, string fileName, long fileSize, int angleId, int angleIndex, string originalPath)
        {
            string url = _configurationService.MainAPIUrl + "/AddUploadFile4";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iUploadJobID=" + uploadJobID.ToString();
            url += "&iFileSize=" + fileSize.ToString();
            url += "&strFileName=" + HttpUtility.UrlEncode(fileName);
            url += "&iAngleID=" + angleId.ToString();
            url += "&iAngleIndex=" + angleIndex.ToString();
            // The original path is URL encoded like the file name, since either may contain spaces
            // or reserved characters.
            url += "&strOriginalPath=" + HttpUtility.UrlEncode(originalPath);
            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResultOfString", true);
            if (webRes.Success)
                if (int.TryParse(webRes.Response, NumberStyles.Number, CultureInfo.InvariantCulture, out int res))
                    return res;
            return null;
        }

        /// <summary>
        /// Void maps to an empty name; any other type has its first letter upper-cased, so String
        /// stays "String".
        /// </summary>
        private string GetTypeName<T>()
        {
            var name = typeof(T).Name;
            if (name == "Void") name = "";
            if (!name.IsNullOrWhiteSpace())
                name = Char.ToUpper(name[0]) + name.Substring(1);
            return name;
        }

        private async Task<Session.WebResult.WebRequestResult> CallVideoExpressServerMethod<T>(DownloadServer server, string name, params object[] args)
        {
            // The method name is appended to the server's download API base. The args alternate
            // name and value, e.g. "uploadJobId", 42.
            var api = server.DownloadApi(_configurationService) + "/" + name;
            var parts = await _webClient.DoMethodRequest(api, _userService.Token, GetTypeName<T>(), args);
            return parts;
        }

        public async Task<List<UploadFileItem>> GetFiles(int uploadJobId)
        {
            var res = await CallVideoExpressServerMethod<String>((DownloadServer)"", "GetUploadFileIDs", "uploadJobId", uploadJobId);
            if (res.Success)
            {
                // Each mapped row is stamped with the uploadJobId that was requested, so callers
                // can tie files back to their job.
                var items = GenericMapper.Map<UploadFileItem>(TableParser.ParseTableResult(res.Response), x => x.UploadJobID = uploadJobId);
                return items;
            }
            return null;
        }

        public async Task<List<UploadFilePart>> GetParts(int uploadFileId, int skip, int take)
        {
            // Pages through the pending chunks; PartsQueue asks for 100 at a time, advancing skip
            // by 100.
            var res = await CallVideoExpressServerMethod<String>((DownloadServer)"", "GetPendingChunks", "uploadFileId", uploadFileId, "skip", skip, "take", take);
            if (res.Success)
            {
                var items = GenericMapper.Map<UploadFilePart>(TableParser.ParseTableResult(res.Response));
                return items;
            }
            return null;
        }

        public async Task<bool> Complete(int uploadFileId, int part, string eTag)
        {
            // Marks one chunk as done; the Void type means no result payload is expected.
            var res = await CallVideoExpressServerMethod<Void>((DownloadServer)"", "CompleteChunk", "uploadFileId", uploadFileId, "index", part, "eTag", eTag);
            return res.Success;
        }

        public async Task<bool> Complete(int uploadFileId, string hash)
        {
            // Marks the whole file as done; hash is the CRC-32C text, or empty when no hash was
            // computed.
            var res = await CallVideoExpressServerMethod<Void>((DownloadServer)"", "CompleteUpload", "uploadFileId", uploadFileId, "hash", hash);
            return res.Success;
        }

        public async Task<bool> Reset(int uploadFileId, string awsUploadId)
        {
            // The lock is held across the awaited call and released in finally, even if the call
            // throws.
            await ResetLock.WaitAsync();
            try
            {
                var res = await CallVideoExpressServerMethod<String>((DownloadServer)"", "ResetTransfer", "uploadFileId", uploadFileId, "awsUploadId", awsUploadId);
                return res.Success;
            }
            finally
            {
                ResetLock.Release();
            }
        }

        public async Task<bool> PutChunk(string url, byte[] buffer, long length, CancellationToken token)
        {
            // A request that is already cancelled returns false without sending anything.
            if (token.IsCancellationRequested)
                return false;
            var res = await _webClient.DoPutRequest(url, buffer, length, token);
            return res.Success;
        }

        public async Task<bool> UpdateFileProgress(UploadFileJob uploadFileJob)
        {
            string url = _configurationService.MainAPIUrl + "/UpdateUploadFile2";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iUploadJobID=" + uploadFileJob.Parent.UploadJobID.ToString();
            // Only the file-name part of SafeFileName is sent.
            url += "&strFileName=" + HttpUtility.UrlEncode(Path.GetFileName(uploadFileJob.SafeFileName));
            url += "&iPercent=" + uploadFileJob.PercentUploaded.ToString();
            url += "&bComplete=" + uploadFileJob.UploadComplete.ToString();
            // Rounded to three decimals and written with invariant culture so the decimal point is
            // always '.', e.g. 12.34567 becomes "12.346".
            url += "&dMBps=" + Math.Round(uploadFileJob.Mbps, 3).ToString(CultureInfo.InvariantCulture);
            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResult", true);
            if (webRes.Success)
                return true;
            return false;
        }

        public async Task<bool> UpdateJobProgress(UploadJob uploadJob)
        {
            string url = _configurationService.MainAPIUrl + "/UpdateUpload";
            url += "?token=" + HttpUtility.UrlEncode(_userService.Token);
            url += "&iUploadJobID=" + uploadJob.UploadJobID.ToString();
            url += "&iPercent=" + uploadJob.PercentUploaded.ToString();
            url += "&bComplete=" + uploadJob.UploadComplete.ToString();
            url += "&dMBps=" + Math.Round(uploadJob.Mbps, 3).ToString(CultureInfo.InvariantCulture);
            var webRes = await _webClient.DoGetRequest(url, "PelberiaWebResult", true);
            if (webRes.Success)
                return true;
            return false;
        }

        /// <summary>
        /// Repeats until both the file update and the job update have each succeeded once; an
        /// update that already succeeded is not resent. Parent cancellation is checked after each
        /// step and returns false. The 10 s wait between rounds uses the file's token, so
        /// cancelling it throws out of the delay.
        /// </summary>
        public async Task<bool> UpdateProgress(UploadFileJob fileJob)
        {
            bool fileUpdated = false;
            bool jobUpdated= false;
            while (!(fileUpdated && jobUpdated))
            {
                if (!fileUpdated)
                {
                    fileUpdated = await UpdateFileProgress(fileJob);
                }
                if (fileJob.Parent.CancellationTokenSource.IsCancellationRequested)
                    return false;
                if (!jobUpdated)
                {
                    jobUpdated = await UpdateJobProgress(fileJob.Parent);
                }
                if (fileJob.Parent.CancellationTokenSource.IsCancellationRequested)
                    return false;
                if (!(fileUpdated && jobUpdated))
                    await Task.Delay(10000, fileJob.CancellationToken);
            }
            return true;
        }
    }
}
