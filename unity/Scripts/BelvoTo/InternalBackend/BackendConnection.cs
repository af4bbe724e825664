/*
 * Wraps the backend's storage API as typed calls that each return a result and an error instead of
 * throwing. Public calls build a route, often under the selected workspace via WorkspacePath, and
 * pass it to GetAsync, SendAsync or GetBytesAsync. All three go through SendRawAsync, which adds
 * the bearer token, sends the request, and turns failed statuses and exceptions into a
 * SynergyHttpError. SendAsync then reads the body as JSON, while GetBytesAsync keeps it as raw
 * bytes. The user and the workspace settings are cached in fields until SetWorkspace or
 * ClearInfoCache drops them, and SetWorkspace has to run before any workspace route is meaningful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.IdentityClient;
using Modules.BackendConnection;
using Newtonsoft.Json;
using Synergy.SynergyAppState;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The app's client of the backend's storage API (BackendEnvironmentSetup.GetStorageUrl):
    /// the signed-in user, their organisations and settings, the selected workspace's settings, its files
    /// (listed, read, uploaded with their thumbnail and metadata, changed, deleted), meetings and
    /// their minutes, PINs, and the settings every workspace shares. Each request carries the
    /// signed-in user's access token; each answer comes back as (result, error), error null on
    /// success.
    /// </summary>
    public class BackendConnection
    {
        public const string ApiPath = "/api/v3";

        /// <summary>
        /// Called once per request with that request's cancellation token; a null delegate or an
        /// empty token sends the request without an Authorization header.
        /// </summary>
        private readonly Func<CancellationToken, Task<string>> _getAccessToken;
        private string _workspaceId;
        /// <summary>
        /// Set only by GetUserInformationAsync; a failed read leaves it null, so the next call asks
        /// the backend again.
        /// </summary>
        private UserInfo _userInfo;
        /// <summary>
        /// Belongs to the current workspace, which is why SetWorkspace drops it as well as
        /// ClearInfoCache.
        /// </summary>
        private ApplicationSettings _applicationSettings;

        public BackendConnection(Func<CancellationToken, Task<string>> getAccessToken)
        {
            _getAccessToken = getAccessToken;
        }

        public string WorkspaceId => _workspaceId;

        /// <summary>
        /// The storage API's address, e.g. for routes the scripts name themselves.
        /// </summary>
        public string GetFullEndpointURL()
        {
            // Throws InvalidOperationException until the version check has published the
            // endpoints; when reached from SendRawAsync that exception is caught and comes back as
            // an error instead.
            return BackendEnvironmentSetup.GetStorageUrl(ApiPath);
        }

        public void SetWorkspace(string workspaceId)
        {
            _workspaceId = workspaceId;
            // The cached settings were the previous workspace's, so they are dropped and read
            // again for the new one.
            _applicationSettings = null;
        }

        /// <summary>
        /// Forgets the user and settings read so far, so the next call asks the backend again.
        /// </summary>
        public void ClearInfoCache()
        {
            _userInfo = null;
            _applicationSettings = null;
        }

        public async Task<(UserInfo, SynergyHttpError)> GetUserInformationAsync(CancellationToken cancellationToken)
        {
            // A cached user is answered without a request, even if the token has changed since;
            // ClearInfoCache forces a new read.
            if (_userInfo != null)
            {
                return (_userInfo, null);
            }
            var (userInfo, error) = await GetAsync<UserInfo>("/users/me", cancellationToken);
            _userInfo = userInfo;
            return (userInfo, error);
        }

        /// <summary>The signed-in user's settings (every workspace's).</summary>
        public Task<(UserSettings, SynergyHttpError)> GetUserSettingsAsync(CancellationToken cancellationToken = default)
        {
            return GetAsync<UserSettings>("/users/me/settings", cancellationToken);
        }

        public async Task<SynergyHttpError> SaveUserSettingsAsync(UserSettings settings, CancellationToken cancellationToken = default)
        {
            // The answer's body is not used, and an empty body gives (null, null), so only the
            // error tells whether the save worked.
            var (_, error) = await SendAsync<object>(HttpMethod.Put, "/users/me/settings", JsonContent(settings), cancellationToken);
            return error;
        }

        /// <summary>
        /// The selected workspace's settings, handed to onSuccess or onError; onProgress hears 0
        /// when the request starts and 1 when it is answered.
        /// </summary>
        public async void GetApplicationSettings(Action<ApplicationSettings> onSuccess, Action<SynergyHttpError> onError, Action<float> onProgress)
        {
            // Progress is reported as 0 and then 1 even when the cached settings answer at once.
            onProgress?.Invoke(0f);
            var (settings, error) = _applicationSettings != null
                ? (_applicationSettings, null)
                : await GetAsync<ApplicationSettings>(WorkspacePath("/settings"), CancellationToken.None);
            onProgress?.Invoke(1f);
            // On failure the cache is left as it was, so a later call retries the request.
            if (error != null)
            {
                onError?.Invoke(error);
                return;
            }
            _applicationSettings = settings;
            onSuccess?.Invoke(settings);
        }

        /// <summary>
        /// The workspace's files that carry every one of the tags (all files with none).
        /// </summary>
        public Task<(List<BackendFileInfo>, SynergyHttpError)> ListFiles(IEnumerable<string> tags, CancellationToken cancellationToken = default)
        {
            // Null and empty tags are dropped and the rest are joined by commas and escaped as one
            // value, e.g. ["a", "", "b c"] gives "?tags=a%2Cb%20c"; no tags give no query at all.
            var tagList = tags?.Where(t => !string.IsNullOrEmpty(t)).ToList() ?? new List<string>();
            var query = tagList.Count == 0 ? "" : "?tags=" + Uri.EscapeDataString(string.Join(",", tagList));
            return GetAsync<List<BackendFileInfo>>(WorkspacePath("/files" + query), cancellationToken);
        }

        public Task<(BackendFileInfo, SynergyHttpError)> GetFileInfo(string fileId, CancellationToken cancellationToken = default)
        {
            return GetAsync<BackendFileInfo>(WorkspacePath("/files/" + Uri.EscapeDataString(fileId)), cancellationToken);
        }

        public Task<(byte[], SynergyHttpError)> DownloadFile(string fileId, CancellationToken cancellationToken = default)
        {
            return GetBytesAsync(WorkspacePath("/files/" + Uri.EscapeDataString(fileId) + "/content"), cancellationToken);
        }

        /// <summary>Reads data the backend keeps for a while under a path of the workspace's temporary storage.</summary>
        public async void GetTemporaryStoredData(string path, Action<byte[]> onSuccess, Action<SynergyHttpError> onError, OperationPriority priority)
        {
            // The whole path is escaped as one segment, so a "/" inside it is sent as %2F rather
            // than as a separator; a null path gives the route ending in "/temporary/".
            var (bytes, error) = await GetBytesAsync(WorkspacePath("/temporary/" + Uri.EscapeDataString(path ?? "")), CancellationToken.None);
            if (error != null)
                onError?.Invoke(error);
            else
                onSuccess?.Invoke(bytes);
        }

        public Task<(byte[], SynergyHttpError)> DownloadThumbnail(string fileId, CancellationToken cancellationToken = default)
        {
            return GetBytesAsync(WorkspacePath("/files/" + Uri.EscapeDataString(fileId) + "/thumbnail"), cancellationToken);
        }

        /// <summary>
        /// Uploads a new file with its tags, thumbnail and metadata; with an existing file's id the
        /// file is replaced under that id. Answers with the file as the backend now lists it.
        /// </summary>
        public Task<(BackendFileInfo, SynergyHttpError)> UploadFile(string existingFileId, string fileName, byte[] content, IEnumerable<string> tags,
            byte[] thumbnail, byte[] metaData, string payload, CancellationToken cancellationToken = default)
        {
            // The form becomes the request's content and is disposed with the request, so it
            // serves one send only.
            var form = new MultipartFormDataContent();
            form.Add(new StringContent(fileName ?? ""), "fileName");
            form.Add(new StringContent(string.Join(",", tags ?? Enumerable.Empty<string>())), "tags");
            // The payload, thumbnail and metadata parts are left out of the form when null rather
            // than sent empty.
            if (payload != null)
            {
                form.Add(new StringContent(payload), "payload");
            }
            // fileName is sent both as a text field and as this part's file name, which falls back
            // to "file" when null.
            form.Add(new ByteArrayContent(content ?? Array.Empty<byte>()), "file", fileName ?? "file");
            if (thumbnail != null)
            {
                form.Add(new ByteArrayContent(thumbnail), "thumbnail", "thumbnail.png");
            }
            if (metaData != null)
            {
                form.Add(new ByteArrayContent(metaData), "metadata", "metadata.json");
            }
            // A null or empty existingFileId POSTs to "/files" to create a file; otherwise the
            // file is PUT to "/files/{id}", replacing it under that id.
            var path = string.IsNullOrEmpty(existingFileId) ? "/files" : "/files/" + Uri.EscapeDataString(existingFileId);
            return SendAsync<BackendFileInfo>(string.IsNullOrEmpty(existingFileId) ? HttpMethod.Post : HttpMethod.Put, WorkspacePath(path), form, cancellationToken);
        }

        public async Task<SynergyHttpError> DeleteFile(string fileId, CancellationToken cancellationToken = default)
        {
            // Any body is parsed as a plain object and dropped; only the error matters to the
            // caller.
            var (_, error) = await SendAsync<object>(HttpMethod.Delete, WorkspacePath("/files/" + Uri.EscapeDataString(fileId)), null, cancellationToken);
            return error;
        }

        public Task<(List<SynergyMeeting>, SynergyHttpError)> GetMeetings(CancellationToken cancellationToken = default)
        {
            return GetAsync<List<SynergyMeeting>>(WorkspacePath("/meetings"), cancellationToken);
        }

        /// <summary>
        /// Adds an uploaded file (e.g. a screenshot) to a meeting's minutes.
        /// </summary>
        public Task<(SynergyMeeting, SynergyHttpError)> AddToMeetingMinutes(string meetingId, string fileId, CancellationToken cancellationToken = default)
        {
            // The body is {"fileId": ...}; a null fileId is serialized as JSON null.
            var body = JsonContent(new Dictionary<string, string> { { "fileId", fileId } });
            return SendAsync<SynergyMeeting>(HttpMethod.Post, WorkspacePath("/meetings/" + Uri.EscapeDataString(meetingId) + "/minutes"), body, cancellationToken);
        }

        public Task<(PinResponse, SynergyHttpError)> GetPinResponse(string pin, CancellationToken cancellationToken = default)
        {
            // PIN lookups are not under a workspace, so they work before SetWorkspace.
            return GetAsync<PinResponse>("/pins/" + Uri.EscapeDataString(pin ?? ""), cancellationToken);
        }

        /// <summary>The speech service's voices, as the JSON list it answers with.</summary>
        public async Task<(string, SynergyHttpError)> GetSpeechVoices(CancellationToken cancellationToken = default)
        {
            // The body is returned as text without parsing, so callers read the JSON list
            // themselves.
            var (response, error) = await SendRawAsync(HttpMethod.Get, "/speech/voices", null, cancellationToken);
            if (error != null)
            {
                return (null, error);
            }
            using (response)
            {
                return (await USBackendTools.UnpackResponseString(response), null);
            }
        }

        /// <summary>Speech for the SSML text, as audio in the output format named (e.g. "raw-48khz-16bit-mono-pcm").</summary>
        public async Task<(byte[], SynergyHttpError)> SynthesizeSpeech(string ssml, string outputFormat, CancellationToken cancellationToken = default)
        {
            var content = new StringContent(ssml ?? "", Encoding.UTF8, "application/ssml+xml");
            // The audio format travels in this header, not in the SSML body.
            content.Headers.Add("X-Output-Format", outputFormat);
            var (response, error) = await SendRawAsync(HttpMethod.Post, "/speech/synthesize", content, cancellationToken);
            if (error != null)
            {
                return (null, error);
            }
            using (response)
            {
                return (await response.Content.ReadAsByteArrayAsync(), null);
            }
        }

        private string WorkspacePath(string path)
        {
            // For example, workspace "w 1" and "/files" give "/workspaces/w%201/files"; with no
            // workspace set, the id segment is empty.
            return "/workspaces/" + Uri.EscapeDataString(_workspaceId ?? "") + path;
        }

        private static HttpContent JsonContent(object body)
        {
            // Serialized with Json.NET's default settings as UTF-8 text marked application/json.
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private Task<(T, SynergyHttpError)> GetAsync<T>(string path, CancellationToken cancellationToken)
        {
            return SendAsync<T>(HttpMethod.Get, path, null, cancellationToken);
        }

        private async Task<(T, SynergyHttpError)> SendAsync<T>(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken)
        {
            var (response, error) = await SendRawAsync(method, path, content, cancellationToken);
            if (error != null)
            {
                return (default, error);
            }
            using (response)
            {
                // Unpacked first so that gzip or deflate bodies parse like plain ones.
                var text = await USBackendTools.UnpackResponseString(response);
                try
                {
                    // An empty or whitespace body, as a 204 answer has, gives default(T) with no
                    // error, so a null result alone does not mean failure.
                    return (string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text), null);
                }
                catch (JsonException e)
                {
                    // A body that is not valid JSON for T becomes an error naming the route, not
                    // an exception.
                    return (default, new SynergyHttpError(SynergyErrorStatus.Error, $"Unreadable answer from {path}: {e.Message}"));
                }
            }
        }

        private async Task<(byte[], SynergyHttpError)> GetBytesAsync(string path, CancellationToken cancellationToken)
        {
            var (response, error) = await SendRawAsync(HttpMethod.Get, path, null, cancellationToken);
            if (error != null)
            {
                return (null, error);
            }
            using (response)
            {
                // The body is still readable here because SendRawAsync waited for all of it before
                // returning.
                return (await response.Content.ReadAsByteArrayAsync(), null);
            }
        }

        private async Task<(HttpResponseMessage, SynergyHttpError)> SendRawAsync(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken)
        {
            try
            {
                // A new client and handler are made per request by SXRHTTP, so the proxy setting
                // of the moment applies; both are disposed when this block ends, while the already
                // buffered response outlives them.
                using (var client = SXRHTTP.NewHttpClient())
                using (var request = new HttpRequestMessage(method, GetFullEndpointURL() + path) { Content = content })
                {
                    // The token is fetched inside the try, so a failing token source comes back as
                    // an error, except for a cancellation the caller asked for.
                    var token = _getAccessToken == null ? null : await _getAccessToken(cancellationToken);
                    if (!string.IsNullOrEmpty(token))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }
                    // ResponseContentRead buffers the whole body before returning, which lets
                    // callers read it after this method's client is gone.
                    var response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
                    if (response.IsSuccessStatusCode)
                    {
                        // On success the caller owns the response and must dispose it, as
                        // SendAsync, GetBytesAsync and the speech calls do with using.
                        return (response, null);
                    }
                    var text = await USBackendTools.UnpackResponseString(response);
                    response.Dispose();
                    // The body text is preferred as the message, falling back to the status's
                    // reason phrase when the body is blank; a 404 with an empty body gives "Not
                    // Found".
                    return (null, new SynergyHttpError(response.StatusCode, string.IsNullOrWhiteSpace(text) ? response.ReasonPhrase : text));
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Only a cancellation of the caller's own token is rethrown; a client timeout also
                // throws OperationCanceledException while that token is not cancelled, so it falls
                // through to the error below.
                throw;
            }
            catch (Exception e)
            {
                // Every other failure, such as a refused connection or endpoints not yet known,
                // comes back as a generic error carrying the exception's message.
                return (null, new SynergyHttpError(SynergyErrorStatus.Error, e.Message));
            }
        }
    }
}
