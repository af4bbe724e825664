/*
 * Sends GET, POST, PUT and SOAP-style requests over HttpClient and turns each outcome into a
 * WebRequestResult instead of letting transport failures escape, except DoMethodRequest, which
 * throws. A token can ride in the query string: ExtractToken moves it out of the URL into a
 * ve_auth_token header before sending. XML replies are unwrapped through PelberiaWebResult, and
 * their numeric status codes become PelberiaWebErrorType values. Every error passes through
 * RaiseError, which records it and fires OnError before the result returns. LogRequest and
 * LogResponse mask passwords, and tokens when RedactTokens is set, before writing to Serilog.
 */
using Serilog;
using Serilog.Events;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.Session.WebResult;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using Pelberia.VideoExpress.Model.Extensions;
using System.Diagnostics;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Holds two HttpClient instances for its whole lifetime: general traffic shares one, and
    /// uploads use the other with their own connection limit and timeout.
    /// </summary>
    public class BaseWebServiceClient : IWebServiceClient
    {
        /// <summary>
        /// Read only by LogRequest, where it decides whether the last path segment and each query
        /// argument become separate Serilog context properties.
        /// </summary>
        public bool LogArguments { get; set; } = true;

        #region Private Fields

        private readonly IUserService _userService;
        /// <summary>
        /// Keeps the most recent error built by RaiseError; each call overwrites it.
        /// </summary>
        private WebError Error;

        //Seperate clients for put so they can timeout out individually
        private HttpClient _client;
        /// <summary>
        /// Sized from configuration, so upload parallelism and the per-chunk timeout can be tuned
        /// without affecting GET, POST or SOAP calls on _client.
        /// </summary>
        private HttpClient _putClient;

        #region Logging Templates
        /// <summary>
        /// Placeholders are filled in order: class name, caller member, caller line, local time,
        /// redacted URL, message.
        /// </summary>
        private readonly string LogRequestTemplate = "{Class}.{Method}[{LineNumber}]@{Time}: URL = {Url}, Message = {Message}";

        /// <summary>
        /// Extends the request template with success flag, numeric status code and the response
        /// text, truncated to 1024 characters.
        /// </summary>
        private readonly string LogResponseTemplate = "{Class}.{Method}[{LineNumber}]@{Time}: URL = {Url}, Message = {Message}, IsSuccess = {IsSuccess}, StatusCode = {StatusCode}, Response = {Response}";

        #endregion

        #endregion

        public BaseWebServiceClient(IConfigurationService config)
        {
            // Allows at most 8 concurrent connections per server and keeps HttpClient's default
            // timeout.
            _client = new HttpClient(new HttpClientHandler() { MaxConnectionsPerServer = 8 });
            // UploadMaxThreads caps connections per server and UploadChunkTimeout is read as
            // milliseconds; a value of 30000 gives each PUT 30 seconds before SendAsync fails.
            _putClient = new HttpClient(new HttpClientHandler() { MaxConnectionsPerServer = config.UploadMaxThreads }) { Timeout = TimeSpan.FromMilliseconds(config.UploadChunkTimeout) };
        }

        #region Public Methods

        /// <summary>
        /// When true, token values in logged URLs are replaced with "redacted"; password values are
        /// masked whatever this is set to.
        /// </summary>
        public bool RedactTokens { get; set; }

        public bool IsNetworkAvailable()
        {
            return true;
        }

        /// <summary>
        /// With an empty or whitespace serializerRoot the raw body is returned on any 2xx status;
        /// otherwise the body is parsed as a PelberiaWebResult and only its payload is returned.
        /// The log flag only lowers the success log entry from Information to Debug.
        /// </summary>
        public async Task<WebRequestResult> DoGetRequest(string url, string serializerRoot = "", bool log = true)
        {
            // Must run before the request is built, so the token leaves the URL that is sent and
            // logged and is sent as a header instead.
            ExtractToken(ref url, out var token);

            var returnValue = new WebRequestResult();

            if (!this.IsNetworkAvailable())
            {
                returnValue.Error = RaiseError(PelberiaWebErrorType.FilmExpressError, new Exception("Network not available"));
                returnValue.Success = false;
                return returnValue;
            }

            HttpResponseMessage response = null;
            string responseString = null;

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    AddToken(request.Headers, token);

                    // ResponseContentRead buffers the whole body before SendAsync completes, so
                    // the read that follows does not wait on the network. A timeout or
                    // cancellation throws here and is reported as NetworkError.
                    response = await _client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    responseString = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                LogResponse(LogEventLevel.Warning, url, "Exception while performing web request.", false, 0, string.Empty, ex);

                returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                returnValue.Success = false;
                return returnValue;
            }

            // Any non-2xx status, for example 404 or 500, is reported as AuthenticationFailed,
            // with the reason phrase as the exception message.
            if (response.IsSuccessStatusCode == false)
            {
                LogResponse(LogEventLevel.Error, url, $"Request failed: ({response.StatusCode}).", false, response.StatusCode, responseString);

                returnValue.Error = RaiseError(PelberiaWebErrorType.AuthenticationFailed, new Exception(response.ReasonPhrase));
                returnValue.Success = false;
                return returnValue;
            }

            if (string.IsNullOrWhiteSpace(serializerRoot))
            {
                return new WebRequestResult()
                {
                    Success = true,
                    Error = null,
                    Response = responseString
                };
            }

            PelberiaWebResult<string> result;

            try
            {
                // serializerRoot names the XML root element to expect; a parse failure is reported
                // as NetworkError and the raw body is logged.
                result = PelberiaWebResult<string>.Deserialize(responseString, serializerRoot);
            }
            catch (Exception ex)
            {
                LogResponse(LogEventLevel.Error, url, $"Failed to deserialize response.", false, response.StatusCode, responseString, ex);

                returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                returnValue.Success = false;
                return returnValue;
            }

            if (result.bSuccess)
            {
                LogResponse(log ? LogEventLevel.Information : LogEventLevel.Debug, url, $"Success.", true, response.StatusCode);

                returnValue.Response = result.tPayload;
                returnValue.Success = true;
                returnValue.Error = null;
            }
            else
            {
                returnValue.Success = false;
                returnValue.Response = null;
                
                LogResponse(LogEventLevel.Error, url, $"Deserialization response failed: {result.iStatusCode})", false, response.StatusCode, responseString);

                // Maps the service's status codes: 4 gives NoSession, 2 AuthenticationFailed, 3
                // CodeRequired, 7 FilmExpressAccountExpired. Any other value, such as 5, becomes
                // NetworkError with "Server Error : 5".
                switch (result.iStatusCode)
                {
                    case 4:
                        returnValue.Error = RaiseError(PelberiaWebErrorType.NoSession, new Exception("No Session"));
                        break;
                    case 2:
                        returnValue.Error = RaiseError(PelberiaWebErrorType.AuthenticationFailed, new Exception("Authentication Failed"));
                        break;
                    case 3:
                        returnValue.Error = RaiseError(PelberiaWebErrorType.CodeRequired, new Exception("Code Required"));
                        break;
                    case 7:
                        returnValue.Error = RaiseError(PelberiaWebErrorType.FilmExpressAccountExpired, new Exception("Film Exchange Account Expired"));
                        break;
                    default:
                        returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, new Exception("Server Error : " + result.iStatusCode));
                        break;
                }
            }

            return returnValue;
        }

        public async Task<WebRequestResult> DoPostRequest(string url, byte[] buffer, long bytesRead)
        {
            // Overload without cancellation; it forwards with CancellationToken.None.
            return await DoPostRequest(url, buffer, bytesRead, CancellationToken.None);
        }
        /// <summary>
        /// Sends the first bytesRead bytes of buffer as the body. Success depends only on the body
        /// being exactly "k", not on the HTTP status, and a non-"k" reply sets Success false
        /// without raising an error.
        /// </summary>
        public async Task<WebRequestResult> DoPostRequest(string url, byte[] buffer, long bytesRead, CancellationToken token)
        {
            ExtractToken(ref url, out var udToken);

            var returnValue = new WebRequestResult();
            HttpResponseMessage response;
            string responseString;

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                AddToken(request.Headers, udToken);
                try
                {
                    LogRequest(LogEventLevel.Debug, url, "Posting.");
                    // bytesRead is cast to int, so it must not exceed buffer.Length. A bad count
                    // throws inside this try and is reported as NetworkError.
                    request.Content = new ByteArrayContent(buffer, 0, (int) bytesRead);
                    // ResponseHeadersRead returns once headers arrive; the body is read separately
                    // below so that a read failure gets its own log message.
                    response = await this._client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);

                }
                catch (Exception ex)
                {
                    LogResponse(LogEventLevel.Warning, url, "Exception during posting.", false, 0, string.Empty, ex);

                    returnValue.Success = false;
                    returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                    return returnValue;
                }

                try
                {
                    responseString = await response.Content.ReadAsStringAsync();
                }
                catch (Exception ex)
                {
                    LogResponse(LogEventLevel.Warning, url, "Exception reading post response.", false, response.StatusCode, string.Empty, ex);

                    returnValue.Success = false;
                    returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                    return returnValue;
                }

                if (responseString == "k")
                {
                    LogResponse(LogEventLevel.Debug, url, "Success.", true, response.StatusCode);
                    returnValue.Success = true;
                }
                else
                {
                    LogResponse(LogEventLevel.Warning, url, "Failed post - result not 'k'.", false, response.StatusCode, responseString);
                    returnValue.Success = false;
                }
                // The body is returned on both branches so callers can inspect a non-"k" reply.
                returnValue.Response = responseString;
                return returnValue;
            }
        }
        
        public async Task<WebRequestResult> DoPutRequest(string url, byte[] buffer, long bytesRead)
        {
            // Overload without cancellation; it forwards with CancellationToken.None.
            return await DoPutRequest(url, buffer, bytesRead, CancellationToken.None);
        }
        /// <summary>
        /// Uses _putClient, so the configured upload timeout applies. No token is pulled from the
        /// URL and no auth header is added, so the URL is sent as given.
        /// </summary>
        public async Task<WebRequestResult> DoPutRequest(string url, byte[] buffer, long bytesRead, CancellationToken token)
        {
            var returnValue = new WebRequestResult();
            HttpResponseMessage response;
            string responseString;

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, url))
            {
                try
                {
                    request.Content = new ByteArrayContent(buffer, 0, (int) bytesRead);
                    // A cancelled token or the client timeout throws here and is reported as
                    // NetworkError, not as a cancellation.
                    response = await this._putClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
                }
                catch (Exception ex)
                {
                    LogResponse(LogEventLevel.Warning, url, "Exception during Put.", false, 0, string.Empty, ex);

                    returnValue.Success = false;
                    returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                    return returnValue;
                }

                try
                {
                    responseString = await response.Content.ReadAsStringAsync();
                }
                catch (Exception ex)
                {
                    LogResponse(LogEventLevel.Warning, url, "Exception reading put response.", false, response.StatusCode, string.Empty, ex);

                    returnValue.Success = false;
                    returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                    return returnValue;
                }

                // Only exactly 200 counts as success; another 2xx status such as 204 sets Success
                // false, with the body still returned.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    LogResponse(LogEventLevel.Debug, url, "Success.", true, response.StatusCode);
                    returnValue.Success = true;
                }
                else
                {
                    LogResponse(LogEventLevel.Warning, url, "Failed", false, response.StatusCode, responseString);
                    returnValue.Success = false;
                }
                returnValue.Response = responseString;
                return returnValue;
            }
        }
        /// <summary>
        /// Unlike the other request methods, this one throws when the call fails, wrapping the
        /// raised error's exception. The args are read as alternating name/value items.
        /// </summary>
        public async Task<WebRequestResult> DoMethodRequest(string url, string token, string type, params object[] args)
        {
            // Puts "token" and the URL-encoded token ahead of args and pairs consecutive items.
            // Token "a b" with args ("id", 5) gives "token=a+b&id=5". Only the token is
            // URL-encoded; other values are written with their ToString text.
            var getArgs = string.Join("&",
                Pelberia.Helpers.Concat<object>(new string[] { "token", HttpUtility.UrlEncode(token) }, args)
                .TakeFullChunks(2)
                .Select(x => $"{x[0]}={x[1]}")
                );

            var urlWithArgs = string.Join("?", url, getArgs);

            // Type "Film" gives root "SynergyWebResultOfFilm"; an empty type gives
            // "SynergyWebResult".
            var serializerRoot = "SynergyWebResult" + (type.IsNullOrWhiteSpace() ? "" : "Of" + type);

            var result = await DoGetRequest(urlWithArgs, serializerRoot);
            if (result.Success == false)
                throw new Exception($"Method Request Failed: {urlWithArgs}", result?.Error?.Exception);

            return result;
        }

        /// <summary>
        /// Builds a SOAP envelope in which each name/value pair in args becomes a child element of
        /// the method element. A "token" pair is also sent as the auth header, and the reply is
        /// parsed like DoGetRequest's.
        /// </summary>
        public async Task<WebRequestResult> DoPostMethodRequest(string url, string method, string type, params object[] args)
        {
            var start = $"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body><{method} xmlns=\"http://tempuri.org/\">";
            var end = $"</{method}></soap:Body></soap:Envelope>";

            // The pair ("id", 5) becomes <id>5</id> and ("flag", true) becomes <flag>true</flag>
            // through FormatValue. Values are inserted as text without XML escaping.
            var getArgs = string.Join("",
                            args
                            .TakeFullChunks(2)
                            .Select(x => $"<{x[0]}>{FormatValue(x[1])}</{x[0]}>")
                            );
            var byteData = Encoding.UTF8.GetBytes(start + getArgs + end);

            // Finds the value paired with "token" in args and URL-decodes it; with no such pair,
            // token is null and AddToken adds no header.
            string token = args.TakeFullChunks(2).Where(x => x[0].ToString() == "token").Select(x => x[1]).FirstOrDefault()?.ToString()?.UrlDecode();

            var serializerRoot = "SynergyWebResult" + (type.IsNullOrWhiteSpace() ? "" : "Of" + type);
            var log = true;
            var returnValue = new WebRequestResult();

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("SOAPAction", "http://tempuri.org/" + method);
                AddToken(request.Headers, token);

                using (var content = new ByteArrayContent(byteData, 0, byteData.Length))
                {
                    // Added on the content headers because Content-Type belongs to the body, not
                    // to the request headers.
                    content.Headers.Add("Content-Type", "text/xml; charset=utf-8");

                    request.Content = content;

                    HttpResponseMessage response;
                    string responseString;

                    try
                    {
                        // The default completion option buffers the whole body before SendAsync
                        // returns.
                        response = await this._client.SendAsync(request);
                    }
                    catch (Exception ex)
                    {
                        LogResponse(LogEventLevel.Warning, url, "Exception during posting.", false, 0, string.Empty, ex);

                        returnValue.Success = false;
                        returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                        return returnValue;
                    }

                    try
                    {
                        responseString = await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception ex)
                    {
                        LogResponse(LogEventLevel.Warning, url, "Exception reading post response.", false, response.StatusCode, string.Empty, ex);

                        returnValue.Success = false;
                        returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                        return returnValue;
                    }

                    if (response.IsSuccessStatusCode == false)
                    {
                        LogResponse(LogEventLevel.Error, url, $"Request failed: ({response.StatusCode}).", false, response.StatusCode, responseString);

                        returnValue.Error = RaiseError(PelberiaWebErrorType.AuthenticationFailed, new Exception(response.ReasonPhrase));
                        returnValue.Success = false;
                        return returnValue;
                    }

                    PelberiaWebResult<string> result;
                    try
                    {
                        // Keeps the text after the first <GetFilmResult> and before the last
                        // </GetFilmResult>, dropping the SOAP envelope around it.
                        var inner = responseString.AfterCut($"<{method}Result>").BeforeLast($"</{method}Result>");
                        // Re-roots the extracted children under a SynergyWebResultOf element in
                        // the tempuri namespace, so the same Deserialize used for GET replies can
                        // read them.
                        result = PelberiaWebResult<string>.Deserialize("<SynergyWebResultOf" + type + " xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://tempuri.org/\">" + inner + "</SynergyWebResultOf" + type + ">", serializerRoot);
                    }
                    catch (Exception ex)
                    {
                        LogResponse(LogEventLevel.Error, url, $"Failed to deserialize response.", false, response.StatusCode, responseString, ex);

                        returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, ex);
                        returnValue.Success = false;
                        return returnValue;
                    }

                    if (result.bSuccess)
                    {
                        LogResponse(log ? LogEventLevel.Information : LogEventLevel.Debug, url, $"Success.", true, response.StatusCode);

                        returnValue.Response = result.tPayload;
                        returnValue.Success = true;
                        returnValue.Error = null;
                    }
                    else
                    {
                        returnValue.Success = false;
                        returnValue.Response = null;

                        LogResponse(LogEventLevel.Error, url, $"Deserialization response failed: {result.iStatusCode})", false, response.StatusCode, responseString);

                        switch (result.iStatusCode)
                        {
                            case 4:
                                returnValue.Error = RaiseError(PelberiaWebErrorType.NoSession, new Exception("No Session"));
                                break;
                            case 2:
                                returnValue.Error = RaiseError(PelberiaWebErrorType.AuthenticationFailed, new Exception("Authentication Failed"));
                                break;
                            case 3:
                                returnValue.Error = RaiseError(PelberiaWebErrorType.CodeRequired, new Exception("Code Required"));
                                break;
                            case 7:
                                returnValue.Error = RaiseError(PelberiaWebErrorType.FilmExpressAccountExpired, new Exception("Film Exchange Account Expired"));
                                break;
                            default:
                                returnValue.Error = RaiseError(PelberiaWebErrorType.NetworkError, new Exception("Server Error : " + result.iStatusCode));
                                break;
                        }
                    }

                    return returnValue;
                }
            }
        }

        /// <summary>
        /// Opens a streamed download on a client the caller supplies. Headers are awaited but the
        /// body is not, and the HttpResponseMessage passes to the returned IWebStream, whose
        /// Dispose releases it.
        /// </summary>
        public async Task<IWebStream> DoGetStream(string url, long? from, long? to, long? expectedSize, HttpClient client, CancellationToken token)
        {
            ExtractToken(ref url, out var udToken);

            var request = new HttpRequestMessage();
            request.Method = HttpMethod.Get;
            request.RequestUri = new Uri(url);

            // A Range header is sent only when both ends are given; from 0 and to 1023 requests
            // the first 1024 bytes, and a single bound alone sends no range.
            if (from != null && to != null)
                request.Headers.Range = new RangeHeaderValue(@from, to);

            AddToken(request.Headers, udToken);

            Log.Debug("WebClient: OpenInput: {InputUrl}", request.RequestUri);

            // IgnoreCancel wraps the send; when it yields no response the method returns null
            // instead of a stream.
            var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token)
                .IgnoreCancel();

            if (response is null) return null;

            Log.Debug("WebClient: OpenInput: ReadAsStream: {InputUrl}", request.RequestUri);

            try
            {
                response.EnsureSuccessStatusCode();

                // Reads Content-Length from the content headers; a missing or unparsable header
                // leaves contentLength null and skips the size check.
                var contentLengthStr = response.Content.Headers.TryGetValues("Content-Length", out var contentLengths) ? contentLengths.FirstOrDefault() : null;
                var contentLength = contentLengthStr?.TryParseLong();

                // The mismatch check runs only when both sizes are known and the reported length
                // is under 104857600. A 5000-byte reply against an expected 4096 throws with
                // status, content type and both lengths in the exception's Data.
                if (expectedSize != null && contentLength != null)
                    //Amazon now includes this header which breaks this exception
                    if (contentLength < 104857600 && contentLength != expectedSize)
                        throw new Exception("Content-Length does not match")
                        {
                            Data =
                            {
                                ["Status"] = $"{response.StatusCode} ({(int)response.StatusCode})",
                                ["Content-Type"] = response.Content.Headers.GetValues("Content-Type")?.JoinWith(","),
                                ["Content-Length"] = contentLength,
                                ["Expected-Length"] = expectedSize
                            }
                        };

                // The implicit operator wraps the response without reading it; Open streams the
                // body later.
                return (WebResponseStream)response;
            }
            catch
            {
                // The caller never gets the response, so it is released here.
                response.Dispose();
                throw;
            }
        }

        #endregion

        #region Formatting

        /// <summary>
        /// A null, empty or whitespace token adds no header, so requests without a token go out
        /// unauthenticated.
        /// </summary>
        private void AddToken(HttpRequestHeaders headers, string token)
        {
            if (!string.IsNullOrWhiteSpace(token))
                headers.Add("ve_auth_token", token);
        }

        /// <summary>
        /// Pulls a token out of a query string so it travels as a header, and URL-decodes it for
        /// that use.
        /// </summary>
        private void ExtractToken(ref string url, out string token)
        {
            //Support passing token in query but also removing from query so it can be logged safely
            //Used for locator object urls
            token = "";
            // URLs carrying x-amz-security-token are left untouched, because removing that
            // parameter would change the signed URL.
            if (url.Contains("token=") && !url.Contains("x-amz-security-token"))
            {
                token = url.AfterCut("token=").BeforeCut("&");
                url = url.Replace("token=" + token + "&", "");
                url = url.Replace("?token=" + token, "");
                token = token.UrlDecode();
            }
        }

        /// <summary>
        /// Null becomes an empty element body, booleans become "true" or "false" as XML expects,
        /// and anything else uses ToString.
        /// </summary>
        private string FormatValue(object value)
        {
            if (value == null)
                return "";
            if (value is bool)
                return value.ToString().ToLower();
            return value.ToString();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised synchronously from RaiseError for every error these methods report.
        /// </summary>
        public event Action<IWebServiceClient, WebError> OnError;

        /// <summary>
        /// Records the error in Error, notifies OnError subscribers, then returns it so callers can
        /// store it on their WebRequestResult. A handler that throws stops the request method from
        /// returning a result.
        /// </summary>
        private WebError RaiseError(PelberiaWebErrorType errorType, Exception error)
        {
            Error = new WebError
            {
                ErrorType = errorType,
                Exception = error
            };
            this.OnError?.Invoke(this, Error);
            return Error;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Runs inside a catch-all, so a failure during redaction or logging never breaks the
        /// request that called it.
        /// </summary>
        private void LogRequest(LogEventLevel level, string url, string message, [CallerMemberName]string method = "", [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                // The end-anchored pattern covers a token that is the last argument, and the "&"
                // pattern covers one followed by more arguments.
                if (RedactTokens)
                {
                    url = Regex.Replace(url, @"token=[^&]*?$", "token=redacted");
                    url = Regex.Replace(url, @"token=[^&]*?&", "token=redacted&");
                }
                // Password masking runs whether or not RedactTokens is set: "a?password=x&id=1"
                // becomes "a?password=redacted&id=1".
                url = Regex.Replace(url, @"password=[^&]*?&", "password=redacted&");
                url = Regex.Replace(url, @"password=[^&]*?$", "password=redacted");

                // Starts from the global logger, and each ForContext below returns a new logger
                // with one more property.
                var l = Log.Logger;

                if (LogArguments)
                {
                    var webMethod = url.BeforeCut("?").AfterLast("/");
                    l = l.ForContext("WebMethod", webMethod);


                    // Splits the query on "&" into name/value tuples; "id=5&kind=x" becomes (id,
                    // 5) and (kind, x), logged as args.id and args.kind.
                    var args = url
                        .AfterLast("?")
                        .Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => Tuple.Create(x.BeforeCut("="), x.AfterCutOrNone("=")));

                    foreach (var arg in args)
                    {
                        // Skipped whatever RedactTokens is set to, so the raw token or password
                        // value never becomes a separate log property.
                        if (arg.Item1 == "password" || arg.Item1 == "token")
                            continue;

                        l = l.ForContext($"args.{arg.Item1}", arg.Item2);
                    }
                }

                l.Write(level, LogRequestTemplate, nameof(BaseWebServiceClient), method, lineNumber, DateTime.Now, url, message);
            }
            catch { }
        }

        /// <summary>
        /// Applies the same URL masking as LogRequest but without a try/catch, so an exception here
        /// reaches the calling request method. A status of 0 means no response was received.
        /// </summary>
        private void LogResponse(LogEventLevel level, string url, string message, bool isSuccess, HttpStatusCode statusCode, string response = "", Exception exception = null, [CallerMemberName]string method = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (RedactTokens)
            {
                url = Regex.Replace(url, @"token=[^&]*?$", "token=redacted");
                url = Regex.Replace(url, @"token=[^&]*?&", "token=redacted&");
            }

            url = Regex.Replace(url, @"password=[^&]*?&", "password=redacted&");
            url = Regex.Replace(url, @"password=[^&]*?$", "password=redacted");


            // Caps the logged body at 1024 characters so large replies do not flood the log; a
            // null response is logged as is.
            if (response != null && response.Length > 1024)
                response = response.Substring(0, 1024);
            Log.Write(level, exception, LogResponseTemplate, nameof(BaseWebServiceClient), method, lineNumber, DateTime.Now, url, message, isSuccess, (int) statusCode, response);
        }

        #endregion

        /// <summary>
        /// Adapts a streamed HttpResponseMessage to IWebStream; whoever holds it owns the response
        /// and must dispose it.
        /// </summary>
        private class WebResponseStream : IWebStream
        {
            public HttpResponseMessage Response { get; set; }

            public static implicit operator WebResponseStream(HttpResponseMessage response)
            {
                return new WebResponseStream
                {
                    Response = response
                };
            }

            /// <summary>
            /// Returns the body stream without buffering. ConfigureAwait(false) keeps the
            /// continuation off the caller's synchronization context.
            /// </summary>
            public async Task<Stream> Open()
            {
                return await Response.Content.ReadAsStreamAsync()
                    .ConfigureAwait(false);
            }

            /// <summary>
            /// Joins every Content-Chunk-Hash header value with ";", so values "a" and "b" give
            /// "a;b"; with no such header it returns an empty string.
            /// </summary>
            public string Hash
            {
                get
                {
                    if (!Response.Headers.Contains("Content-Chunk-Hash"))
                        return "";

                    return String.Join(";", Response.Headers.GetValues("Content-Chunk-Hash"));
                }
            }

            /// <summary>
            /// Returns the URI of the request that produced this response, or null when the
            /// response or its request message is null.
            /// </summary>
            public Uri ResponseUri => Response?.RequestMessage?.RequestUri;

            /// <summary>
            /// Disposing releases the response and its connection.
            /// </summary>
            public void Dispose()
            {
                Response?.Dispose();
            }
        }
    }
}
