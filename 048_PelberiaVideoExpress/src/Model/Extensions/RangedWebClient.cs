/*
 * WebClient that adds an HTTP Range header from Start to End, inclusive, to each request it
 * creates, and only when both values are set.
 */
using System.Net;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public class RangedWebClient : WebClient
    {
        public long? Start { get; set; }
        public long? End { get; set; }

        protected override WebRequest GetWebRequest(System.Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(uri);
            if (Start.HasValue)
                if (End.HasValue)
                    request.AddRange(Start.Value, End.Value);

            return request;
        }
    }
}
