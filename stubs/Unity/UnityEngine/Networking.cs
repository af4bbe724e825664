// Stand-in for UnityEngine.Networking: UnityWebRequest over HttpClient (file:// URLs read from disk). A request
// runs in the background; its operation is done, and its result, error and downloaded data are set, on the
// frame after it finished.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient s_Client = new HttpClient();
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone => m_Operation != null && m_Operation.isDone;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        /// <summary>
        /// Each call here starts a new request and replaces the stored operation, whereas Unity
        /// throws an InvalidOperationException when a request that was already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Operation = new UnityWebRequestAsyncOperation(this);
            Task.Run(Execute).ContinueWith(t => PlayerLoop.OnNextFrame(() =>
            {
                var (code, data, failure, kind) = t.Result;
                responseCode = code;
                error = failure;
                result = kind;
                downloadHandler?.Receive(data ?? Array.Empty<byte>());
                m_Operation.Complete();
            }));
            return m_Operation;
        }

        private async Task<(long, byte[], string, Result)> Execute()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath) ? (0L, await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token), null, Result.Success) : (0L, null, "Cannot connect to destination host", Result.ConnectionError);
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data);
                using var cancel = CancellationTokenSource.CreateLinkedTokenSource(m_Cancel.Token);
                if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                using var response = await s_Client.SendAsync(message, cancel.Token);
                var body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                var code = (long)response.StatusCode;
                return response.IsSuccessStatusCode ? (code, body, null, Result.Success) : (code, body, $"HTTP/1.1 {code} {response.ReasonPhrase}", Result.ProtocolError);
            }
            catch (OperationCanceledException) { return (0L, null, m_Cancel.IsCancellationRequested ? "Request aborted" : "Request timeout", Result.ConnectionError); }
            catch (Exception e) { return (0L, null, e.Message, Result.ConnectionError); }
        }

        public void Abort() => m_Cancel.Cancel();
        /// <summary>
        /// Only the cancellation source is released here, and the download and upload handlers are
        /// left as they are, whereas Unity's Dispose also disposes them when
        /// disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose are set, as they are
        /// by default.
        /// </summary>
        public void Dispose() => m_Cancel.Dispose();

        // Decodes %xx escapes; a '+' stands for a space.
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public string text => data != null ? System.Text.Encoding.UTF8.GetString(data) : null;
        public bool isDone { get; private set; }
        internal virtual void Receive(byte[] bytes) { data = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string m_Url;
        private readonly AudioType m_Type;
        private AudioClip m_Clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; m_Type = audioType; }
        public bool streamAudio { get; set; }
        public AudioClip audioClip => m_Clip;

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            m_Clip = AudioClip.FromEncoded(Path.GetFileNameWithoutExtension(new Uri(m_Url).LocalPath), bytes, m_Type);
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
