/*
 * Runs a local HTTP server on the loopback interface that stands between the player and its media
 * sources. RewriteURLAsProxied turns a source URL into a local URL of the form
 * host:port/token/index/scheme/host/port/path, and records per video component whether that URL
 * was an HLS playlist. Listen runs on a background thread and hands each request to Process on the
 * thread pool. Process checks the token and index, asks IHLSCache for the data, then streams the
 * cached file back, first cutting a master playlist down to a single variant when SelectVariant is
 * set. Start must return before URLs are rewritten, because Listen decides _host and
 * _proxyInitialized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Pelberia.Media.Formats.HLS;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.VideoPlayer.Caching
{
    public class HLSProxy : IHLSProxy
    {
        private const string LogEvent_ProxyInfo = "OtherInfo";
        private const string LogEvent_ProxyWarning = "OtherWarning";
        private const string LogEvent_ProxyError = "OtherError";
        private const string LogMessage_ProxyInfo = "HLS Proxy: {InfoDescription}";
        /// <summary>
        /// The warning and error templates are the same; each log call fills FailMethodName and
        /// ErrorDescription from its last two arguments.
        /// </summary>
        private const string LogMessage_ProxyWarning = "Error occurred in {FailMethodName}: {ErrorDescription}.";
        private const string LogMessage_ProxyError = "Error occurred in {FailMethodName}: {ErrorDescription}.";
        private Thread _serverThread;
        /// <summary>
        /// Random 32-hex-digit value made once per instance; it is the first segment of every
        /// rewritten URL, and Process answers 401 when a request does not carry it.
        /// </summary>
        private string _token = Guid.NewGuid().ToString("N");
        private HttpListener _listener;
        private int _port;
        private IHLSCache _cache;
        /// <summary>
        /// Set in Listen's finally block whether or not binding worked, so both Start overloads
        /// always return.
        /// </summary>
        private ManualResetEvent _started = new ManualResetEvent(false);
        /// <summary>
        /// True only once a listener has started; while false, Stop does nothing and
        /// RewriteURLAsProxied returns every URI unchanged.
        /// </summary>
        private bool _proxyInitialized;
        private IVideoPlayerLogger _logger;
        private string _host;
        private bool _lastUrlIsHLS;

        /// <summary>
        /// Maps a video component index to whether its last rewritten URL ended in .m3u8. It is
        /// written by RewriteURLAsProxied, read by Process and emptied by Clear, always under a
        /// lock on itself because Process runs on pool threads.
        /// </summary>
        private Dictionary<int, bool> _videoComponentIsHLS = new Dictionary<int, bool>();

        /// <summary>
        /// When set, Process passes it the variant descriptions of each master playlist it serves,
        /// along with PreferredQuality, and keeps only the variant it returns.
        /// </summary>
        public Func<IEnumerable<HLSVariantDescription>, VideoQuality, HLSVariantDescription> SelectVariant { get; set; }
        public VideoQuality PreferredQuality { get; set; }

        public int Port
        {
            get
            {
                return _port;
            }
        }

        /// <summary>
        /// Blocks until Listen has tried to bind the given port, whether or not it succeeded.
        /// </summary>
        public void Start(int port, IHLSCache cache, IVideoPlayerLogger logger = null)
        {
            _logger = logger;
            Initialize(port, cache);
            _started.WaitOne();
        }

        /// <summary>
        /// Binds a TcpListener to loopback port 0 so the OS assigns a free port (say 52113), reads
        /// that number, and frees it again for the HttpListener to take.
        /// </summary>
        public void Start(IHLSCache cache, IVideoPlayerLogger logger = null)
        {
            _logger = logger;

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Initialize(port, cache);

            // Wait for the server to start so that the host used in rewritten URLs is known
            // before doing anything else here.
            _started.WaitOne();
        }

        /// <summary>
        /// Stopping the listener makes the pending GetContext in Listen throw, which ends its
        /// accept loop.
        /// </summary>
        public void Stop()
        {
            if (_proxyInitialized)
            {
                _listener.Stop();
            }
        }

        private void Listen()
        {
            _host = "localhost";
            string url = "http://" + _host + ":" + _port + "/";
            _listener = new HttpListener();
            try
            {
                _listener.Prefixes.Add(url);
                _listener.Start();
                _proxyInitialized = true;
            }
            catch (Exception ex2)
            {
                _logger?.WarningException(true, LogEvent_ProxyWarning, ex2, LogMessage_ProxyWarning, "Listen", "Proxy failed to start on " + url + ", trying 127.0.0.1.");

                _host = "127.0.0.1";
                url = "http://" + _host + ":" + _port + "/";

                _listener = new HttpListener();
                try
                {
                    _listener.Prefixes.Add(url);
                    _listener.Start();

                }
                catch (Exception ex)
                {
                    _logger?.ErrorException(true, LogEvent_ProxyError, ex, LogMessage_ProxyError, "Listen", "Proxy failed to start on " + url + ", caching unavailable.");
                    // Returning here leaves _proxyInitialized false, so rewriting keeps the
                    // original URLs and the player bypasses the proxy.
                    return;
                }
                _proxyInitialized = true;

            }
            finally
            {
                // Runs even after the return above, so _started is released on every path out of
                // the start-up block.
                _started.Set();
            }

            _logger?.Information(true, LogEvent_ProxyInfo, LogMessage_ProxyInfo, $"Listening on {_host}:{_port}.");

            // Each request goes to a pool thread, so a slow download does not hold up accepting
            // the next request.
            while (true)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(Process, context);
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch
                {
                    // Any other error is skipped and the loop goes on, unless the listener has
                    // stopped listening.
                    if (!_listener.IsListening)
                        break; // shutting down the sever
                }
            }
        }

        /// <summary>
        /// Lookup is by file extension and ignores case; an extension that is not listed is served
        /// as application/octet-stream.
        /// </summary>
        static Dictionary<string, string> _mimeTypeMappings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
            { ".avi", "video/x-msvideo" },
            { ".mov", "video/quicktime" },
            { ".mp3", "audio/mpeg" },
            { ".mpeg", "video/mpeg" },
            { ".mpg", "video/mpeg" },
            { ".wmv", "video/x-ms-wmv" },
            { ".ts", "video/MP2T" },
            { ".aac", "audio/aac" },
            { ".m3u8", "application/x-mpegURL" },
            { ".mp4", "video/mp4" }
        };

        /// <summary>
        /// Only URLs with these extensions are flagged as HLS when rewritten.
        /// </summary>
        private static HashSet<string> _urlRewriteExtensions = new HashSet<string> { ".m3u8" };
        private static Regex _playlistRegex = new Regex(@"(.*)((/)|(\\))(.*)([^/\\]*)(\.m3u8)", RegexOptions.Compiled);

        /// <summary>
        /// Declared async void, so no caller sees its exceptions; the outer catch aborts the
        /// response instead. For "/&lt;token&gt;/3/https/H/443/v/a.m3u8", the split gives the
        /// token, index 3, and then "https", "H", "443", "v", "a.m3u8" for the cache.
        /// </summary>
        private async void Process(object contextObject)
        {
            Stopwatch watch = Stopwatch.StartNew();

            HttpListenerContext context = contextObject as HttpListenerContext;

            string filePath = context.Request.Url.AbsolutePath;
            try
            {
                filePath = filePath.Substring(1);

                string[] pathElements = filePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                // Fewer than two segments, a token from another instance, or an index that is not
                // an integer all get a 401 with an empty body.
                if (pathElements.Length < 2 || pathElements[0] != _token || !int.TryParse(pathElements[1], out int videoComponentIndex))
                {
                    context.Response.StatusCode = 401;
                    context.Response.OutputStream.Close();
                    return;
                }

                // Don't send token and index to the cache
                pathElements = pathElements.Skip(2).ToArray();

                // The first segment left is either "file" or the source's URL scheme. If nothing
                // follows the index, this indexing throws and the outer catch aborts the response.
                string sourceDescriptor = pathElements[0];

                string mimeType;
                context.Response.ContentType = _mimeTypeMappings.TryGetValue(Path.GetExtension(filePath), out mimeType) ? mimeType : "application/octet-stream";
                context.Response.KeepAlive = true;
                context.Response.AddHeader("Date", DateTime.UtcNow.ToString("r"));
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Connection", "close");
                context.Response.AddHeader("Accept-Ranges", "bytes");

                // The segments are URL-decoded and joined with the platform separator. On systems
                // whose separator is '/', the root slash lost in the split is put back, so
                // "file/%2Fhome%2Fv/a.m3u8" becomes "/home/v/a.m3u8".
                if (sourceDescriptor == "file")
                {
                    char dirSep = Path.DirectorySeparatorChar;
                    string path = string.Join(dirSep.ToString(), pathElements.Skip(1).Select(f => HttpUtility.UrlDecode(f)).ToArray<string>());
                    if (Path.DirectorySeparatorChar == '/')
                    {
                        path = "/" + path;
                    }

                    // Local files have no host or query, so null, port 0 and an empty query are
                    // passed.
                    filePath = (await _cache.Get(videoComponentIndex, path, sourceDescriptor, null, 0, context, "")).FilePath;
                }
                else
                {
                    // Host and port sit where RewriteURLAsProxied put them. A port that is not a
                    // number throws and aborts the response, and -1 is read as 80.
                    string host = pathElements[1];
                    int port = int.Parse(pathElements[2]);
                    if (port == -1) port = 80;
                    string path = Path.Combine(pathElements.Skip(3).ToArray());

                    string pathExt = Path.GetExtension(context.Request.Url.AbsolutePath);

                    bool isHLS;
                    lock (_videoComponentIsHLS)
                    {
                        // A component that has passed through rewriting uses its recorded flag.
                        // Otherwise the request's own extension decides, and both .m3u8 and .ts
                        // count as HLS.
                        isHLS = _videoComponentIsHLS.ContainsKey(videoComponentIndex) ? _videoComponentIsHLS[videoComponentIndex] : pathExt == ".m3u8" || pathExt == ".ts";
                    }
                    if (!isHLS)
                    {
                        // Non-HLS content bypasses caching, and the cache call writes the response
                        // itself, so this method returns before its file serving and stream close.
                        await _cache.GetWithoutCaching(path, sourceDescriptor, host, port, context, context.Request.Url.Query);
                        return;
                    }
                    else
                    {
                        CacheRetrievalStatus response = await _cache.Get(videoComponentIndex, path, sourceDescriptor, host, port, context, context.Request.Url.Query);
                        filePath = response.FilePath;
                        // If Post is enabled, then the response might be a redirect, in which case it has been 
                        // streamed already and there are no bytes left to send as a reply, so we skip
                        // sending the reply to the player
                        if (response.WasStreamed)
                            return;
                    }
                }


                // The cache result is served only when its file exists on disk; otherwise the
                // reply is a bare 404.
                if (File.Exists(filePath))
                {
                    context.Response.AddHeader("Last-Modified", File.GetLastWriteTimeUtc(filePath).ToString("r"));
                    context.Response.StatusCode = 200;

                    try
                    {
                        bool done = false;
                        // First we check to make sure it's a manifest file, so we can apply a pin from the info sent in
                        if (SelectVariant != null && Path.GetExtension(filePath) == ".m3u8")
                        {
                            HLSSerializer hlsSerializer = new HLSSerializer(null);

                            try
                            {
                                if (hlsSerializer.Deserialize(File.ReadAllText(filePath)) is HLSMasterPlaylist playlist)
                                {
                                    // The request's query string is appended to every rendition
                                    // and variant URI, so follow-up requests made through the
                                    // proxy carry the same query.
                                    if (!string.IsNullOrEmpty(context.Request.Url.Query))
                                    {
                                        foreach (HLSMedia media in playlist.Medias)
                                        {
                                            media.Uri += context.Request.Url.Query;
                                        }

                                        foreach (HLSVariant variant in playlist.Variants)
                                        {
                                            variant.Uri += context.Request.Url.Query;
                                        }
                                    }

                                    // Each variant is keyed by a description built from its URI,
                                    // bandwidth and resolution, so the description SelectVariant
                                    // picks can be mapped back to its full variant.
                                    List<HLSVariant> originalVariants = playlist.Variants.ToList<HLSVariant>();
                                    Dictionary<HLSVariantDescription, HLSVariant> variantDictionary = new Dictionary<HLSVariantDescription, HLSVariant>();
                                    foreach (HLSVariant variant in originalVariants)
                                    {
                                        HLSVariantDescription desc = new HLSVariantDescription()
                                        {
                                            Uri = variant.Uri,
                                            Bandwidth = variant.Bandwidth,
                                            ResolutionHorizontal = variant.ResolutionHorizontal,
                                            ResolutionVertical = variant.ResolutionVertical
                                        };
                                        variantDictionary[desc] = variant;
                                    }
                                    HLSVariantDescription selected = SelectVariant(variantDictionary.Keys, PreferredQuality);
                                    // If the selected description is not a key, the first original
                                    // variant is kept. A null selection or an empty variant list
                                    // throws here; the catch below swallows it and the file is
                                    // served unmodified.
                                    HLSVariant actualSelected = variantDictionary.ContainsKey(selected) ? variantDictionary[selected] : originalVariants.First();
                                    playlist.Variants = new List<HLSVariant>() { actualSelected };
                                    string s = hlsSerializer.Serialize(playlist);
                                    byte[] b = Encoding.UTF8.GetBytes(s);
                                    // The length is the UTF-8 byte count of the pruned playlist,
                                    // not the size of the file on disk.
                                    context.Response.ContentLength64 = b.Length;
                                    // Set before writing, so if the write fails and the catch
                                    // below swallows the error, the file is not sent again after a
                                    // partial body.
                                    done = true;
                                    await context.Response.OutputStream.WriteAsync(b, 0, b.Length);
                                }
                            }
                            catch (Exception)
                            {
                                // Nothing - it's not a master playlist; OK because it's just pruning the variants, rather than essential
                            }
                        }

                        watch.Restart();
                        if (!done)
                        {
                            // Serve the file normally if we weren't supposed to modify it, protected by retry
                            bool retry = false;
                            // The first IOException, for example while the cache still holds the
                            // file, causes one retry after 500 ms. A second one is rethrown to the
                            // catch below, which logs it and aborts the response.
                            do
                            {
                                try
                                {
                                    // These sharing flags let the cache keep writing to or delete
                                    // the file while it is being sent.
                                    using (var input = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Delete | FileShare.Read | FileShare.Write))
                                    {
                                        // The content length is the file's size at the moment it
                                        // is opened.
                                        context.Response.ContentLength64 = input.Length;
                                        await input.CopyToAsync(context.Response.OutputStream, 65536);
                                    }
                                    retry = false;
                                }
                                catch (IOException)
                                {
                                    if (!retry)
                                    {
                                        retry = true;
                                        await Task.Delay(500);
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            } while (retry);
                        }
                        watch.Stop();
                        await context.Response.OutputStream.FlushAsync();
                        // IMPORTANT: the output stream must be closed, otherwise the file will stay open even when the cache has been cleared
                    }
                    catch (Exception ex)
                    {
                        _logger?.ErrorException(true, LogEvent_ProxyError, ex, LogMessage_ProxyError, "Process", "Proxy failed to send " + filePath + ".");
                        context.Response.Abort();
                    }
                }
                else
                {
                    context.Response.StatusCode = 404;
                }

                try
                {
                    // Closing the output stream completes the response. A failure here is ignored
                    // because nothing more can be sent.
                    context.Response.OutputStream.Close();
                }
                catch
                {
                    return;
                }
            }
            catch
            {
                context.Response.Abort();
                return;
            }
            finally
            {
                watch.Stop();

            }

        }

        public (Uri Url, bool WasPlaylistRewritten) RewriteURLAsProxied(Uri originalUri, int videoComponentIndex = 0)
        {
            if (_proxyInitialized)
            {
                // proxy URL: http://host:port/token/index/pathtype(file,url)/homepath/basepath/HLS/main_1.m3u8
                // path needs to be URL decoded for local file access (invalid chars are escaped)

                string pathExtension = Path.GetExtension(originalUri.AbsolutePath);
                // Recorded before the scheme checks, so the flag is updated even for URLs that are
                // returned unchanged below.
                lock (_videoComponentIsHLS) _videoComponentIsHLS[videoComponentIndex] = _urlRewriteExtensions.Contains(pathExtension);

                // Any URI whose scheme starts with "zmq" is returned untouched.
                if (originalUri.Scheme.StartsWith("zmq"))
                {
                    return (originalUri, false);
                }
                else if (originalUri.Scheme == "http" || originalUri.Scheme == "https")
                {
                    // Both http and https sources go out through the plain-http proxy URL. The
                    // original scheme is kept as a path segment for the cache, and the query is
                    // carried over as it is.
                    return (new Uri($"http://{_host}:{_port}/{_token}/{videoComponentIndex}/{originalUri.Scheme}/{originalUri.Host}/{originalUri.Port}{originalUri.AbsolutePath}{originalUri.Query}"), _urlRewriteExtensions.Contains(pathExtension));
                }
                else if (originalUri.Scheme == "file" && _urlRewriteExtensions.Contains(pathExtension))
                {
                    string fileName = Path.GetFileName(originalUri.AbsolutePath);
                    string originalURIpath = Path.GetDirectoryName(Uri.UnescapeDataString(originalUri.AbsolutePath));
                    return (new Uri($"http://{_host}:{_port}/{_token}/{videoComponentIndex}/file/{HttpUtility.UrlEncode(originalURIpath) + "/" + fileName}"), _urlRewriteExtensions.Contains(pathExtension));
                }
                else
                {
                    return (originalUri, false);
                }
            }
            else
            {

                return (originalUri, false);
            }
        }

        /// <summary>
        /// The thread is a background thread, so the accept loop does not keep the process alive on
        /// its own.
        /// </summary>
        private void Initialize(int port, IHLSCache cache)
        {
            _cache = cache;
            _port = port;
            _serverThread = new Thread(this.Listen);
            _serverThread.IsBackground = true;
            _serverThread.Start();
        }

        /// <summary>
        /// Once the flags are cleared, Process goes back to judging HLS by the requested file's
        /// extension.
        /// </summary>
        public void Clear()
        {
            lock (_videoComponentIsHLS) _videoComponentIsHLS.Clear();
        }

    }

    /// <summary>
    /// Each call builds a new proxy with its own token, port and listener.
    /// </summary>
    public class HLSProxyFactory : IHLSProxyFactory
    {
        public IHLSProxy CreateObject()
        {
            return new HLSProxy();
        }

    }

}
