/*
 * Talks to the editor web service with form-encoded POSTs to siteUrl + servicePath + an operation
 * name. A playlist request is asynchronous: the caller subscribes to GetPlaylistFromURL2Complete
 * and GetPlaylistFromURL2Error before calling GetPlaylistFromURL2, and one of them is raised when
 * the upload ends. ReportVideoWatched sends its request and never looks at the response.
 * IsServiceAvailable blocks the calling thread until an OPTIONS request answers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web;

using Pelberia.Client.Editor.Api.Data;


namespace Pelberia.Client.Editor.Api
{
    public class EditorApiClient
    {
        protected readonly string siteUrl;
        protected readonly string servicePath;


        public EditorApiClient(string dataApiUri, string editorApiUri)
        {
            siteUrl = dataApiUri;
            servicePath = editorApiUri;
        }

        public string UrlEncode(string stringToEncode)
        {
            return HttpUtility.UrlEncode(stringToEncode);
        }

        #region GetPlaylistFromURL

        /// <summary>
        /// StandardQualityVideoProfile is a constant, so this field is already "profile2" when the
        /// type initializes.
        /// </summary>
        public static string StandardQualityVideoProfileString = $"profile{StandardQualityVideoProfile}";
        public const short TaggedEditTemplateType = 5;
        public const short TaggedEditType = 3;
        public const short FullGameEditType = 2;
        public const short SendEditType = 1;
        public const short CustomEditType = 0;
        public const short LocalEditType = 4;
        public const short LocalTaggedEditType = 6;
        public const int StandardQualityVideoProfile = 2;
        public const int BasketballSportTypeID = 1;

        public const string strEditor = "editor";
        public const string strSiteToken = "mobileplayer";
        public const string strEditorPlugin = "editorplugin";
        public const string strSourceManagerToken = "sourcemanager";
        protected static readonly char[] commaDelimiter = new[] { ',' };
        protected const int EditorAPIVersion = 0;

        /// <summary>
        /// Each call uses a fresh WebClient wired to the shared completion handler. The token and
        /// URL are URL-encoded, while profile, clipmax and isFullGame are formatted with ToString,
        /// which sends a bool as "True" or "False".
        /// </summary>
        public void GetPlaylistFromURL2(string token, string url, uint profile, int clipmax, bool isFullGame)
        {
            var wc = new WebClient();
            var uEscapedURL = UrlEncode(url);
            wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded; charset=utf-8";
            wc.UploadStringCompleted += GetPlaylistFromURL2_Complete;
            var uri = new Uri($"{siteUrl}{servicePath}/GetPlaylist", UriKind.Absolute);
            string data = $"token={UrlEncode(token)}&url={uEscapedURL}&profile={profile}&clipmax={clipmax}&isFullGame={isFullGame}";
            wc.UploadStringAsync(uri, "POST", data);
        }

        /// <summary>
        /// Nothing is deserialized while GetPlaylistFromURL2Complete has no subscriber. In that
        /// case a successful upload raises neither event, even if its payload reports a failure.
        /// </summary>
        private void GetPlaylistFromURL2_Complete(Object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                if (GetPlaylistFromURL2Complete != null)
                {
                    var rawResults = e.Result;
                    var results = EditorResultOfPossessionsCollection.Deserialize(rawResults);
                    if (results.bSuccess)
                    {
                        GetPlaylistFromURL2Complete(results.Possessions, results.Segments);
                    }
                    else
                    {
                        // A payload that reports no success passes its own status code to the
                        // error event. WebApiBridge turns code 1 into ServerErrorException and any
                        // other code into a plain Exception.
                        GetPlaylistFromURL2Error?.Invoke(results.iStatusCode);
                    }
                }
            }
            else
            {
                // Any transport failure is reported as code 1, the same value a payload may carry.
                GetPlaylistFromURL2Error?.Invoke(1);
            }
        }

        public event Action<List<tblPossessions>, List<tblPossessionSegment>> GetPlaylistFromURL2Complete;
        public event Action<int> GetPlaylistFromURL2Error;
        #endregion

        /// <summary>
        /// No completion handler is attached, so failures go unnoticed. A null nullable ID is
        /// written as an empty value, and a null hyperAssetID or appName encodes to null and is
        /// also sent empty.
        /// </summary>
        public void ReportVideoWatched(string token, uint? possessionEventID, uint customerID,
            uint? awareAssetID, string hyperAssetID, string appName)
        {
            var wc = new WebClient();
            wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded; charset=utf-8";
            wc.UploadStringAsync(new Uri($"{siteUrl}{servicePath}/ReportVideoWatched", UriKind.Absolute), "POST",
                $"token={UrlEncode(token)}&possessionEventID={possessionEventID}&customerID={customerID}&awareAssetID={awareAssetID}&hyperAssetID={UrlEncode(hyperAssetID)}&source={UrlEncode(appName)}");
        }

        /// <summary>
        /// An HTTP error status arrives through WebException.Response and still gives a real status
        /// code. Only a request with no HTTP response, or an actual 503, makes this return false,
        /// so 404 or 500 count as available.
        /// </summary>
        public bool IsServiceAvailable()
        {
            var tcs = new TaskCompletionSource<HttpStatusCode>();

            var uri = new Uri(siteUrl + servicePath, UriKind.Absolute);
            var webReq = WebRequest.CreateHttp(uri);
            webReq.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            webReq.Method = "OPTIONS";

            webReq.BeginGetResponse((ar) =>
            {
                WebResponse response = null;
                try
                {
                    response = webReq.EndGetResponse(ar);
                }
                catch (WebException ex)
                {
                    response = ex.Response;
                }

                var httpResponse = response as HttpWebResponse;
                tcs.TrySetResult(httpResponse != null ? httpResponse.StatusCode : HttpStatusCode.ServiceUnavailable);
                response?.Close();
            }, webReq);

            // This blocks the caller until the response callback has set the result.
            tcs.Task.Wait();
            return tcs.Task.Result != HttpStatusCode.ServiceUnavailable;
        }

    }
}
