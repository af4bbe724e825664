/*
 * Wraps the encode service's instance endpoints as typed async calls over HTTP, adding them to the
 * read/write calls inherited from ReadWriteCommands. Each method builds a URI under UrlPath
 * through the injected uriBuilder. UrlPath joins the configured encode base address with
 * "/instances". The method then hands the URI to webApiClient with the verb and body type that the
 * endpoint expects. The three dependencies are kept in fields and also passed to the base class.
 * No other state is shared, and the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Encode;
using Pelberia.Client.Web.Transport;
using LanvaLix.Encode;
using LanvaLix;

namespace Pelberia.Client.Web.Encode
{
    public class EncodeInstanceCommands : ReadWriteCommands<EncodeInstance>, IEncodeInstanceCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EncodeInstanceCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Recomputed on every read, so the next request picks up any change to
        /// settings.EncodeBaseAddress.
        /// </summary>
        protected override string UrlPath
        {
            get { return settings.EncodeBaseAddress + "/instances"; }
        }

        public Task<InstanceTemperature> GetTemperature(string encodeInstanceId)
        {
            // Null and empty ids are both rejected with ArgumentNullException before any URI is
            // built.
            if (string.IsNullOrEmpty(encodeInstanceId))
            {
                throw new ArgumentNullException(nameof(encodeInstanceId));
            }

            var uri = uriBuilder.Create(UrlPath, encodeInstanceId, "temperature");
            return webApiClient.Get<InstanceTemperature>(uri);
        }

        public Task<Response> SetTemperature(string encodeInstanceId, InstanceTemperature temperature)
        {
            if (string.IsNullOrEmpty(encodeInstanceId))
            {
                throw new ArgumentNullException(nameof(encodeInstanceId));
            }

            var uri = uriBuilder.Create(UrlPath, encodeInstanceId, "temperature");
            // The temperature travels in the query string as "temperature=<value>", and the PUT
            // itself sends an empty string as its body.
            var queryParameters =
                new Dictionary<string, string>()
                {
                    ["temperature"] = temperature.ToString()
                };

            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            return webApiClient.Put<string, Response>(uri, string.Empty);
        }

        public Task<string> MuxCut(string assetId, ulong start, ulong end, string clipName, string quality = "")
        {
            if (string.IsNullOrEmpty(assetId))
            {
                throw new ArgumentNullException(nameof(assetId));
            }

            // The quality segment is added only when it is non-empty. For example, assetId "a1",
            // start 10, end 20, clipName "c" and quality "hd" give "muxcut/a1/10/20/c/hd", while
            // an empty quality gives "muxcut/a1/10/20/c".
            var uri = !string.IsNullOrEmpty(quality) ? uriBuilder.Create(UrlPath, $"muxcut/{assetId}/{start}/{end}/{clipName}/{quality}") : uriBuilder.Create(UrlPath, $"muxcut/{assetId}/{start}/{end}/{clipName}");

            return webApiClient.Get<string>(uri);
        }

        public Task<string> GetClip(string assetId, ulong startmillis, ulong endmillis, string eventid)
        {
            if (string.IsNullOrEmpty(assetId))
            {
                throw new ArgumentNullException(nameof(assetId));
            }

            // The event id becomes a file name with an ".mp4" suffix, for example
            // "clips/a1/0/5000/e7.mp4". The response is read back as a string.
            var uri = uriBuilder.Create(UrlPath, $"clips/{assetId}/{startmillis}/{endmillis}/{eventid}.mp4");

            return webApiClient.Get<string>(uri);
        }

        /// <summary>
        /// The request is not checked here and goes as the POST body, with the result read as
        /// GenerateClipResult.
        /// </summary>
        public Task<GenerateClipResult> ClipsGenerate(GenerateClipRequest request)
        {
            var uri = uriBuilder.Create(UrlPath, "clips/generate");

            return webApiClient.Post<GenerateClipRequest, GenerateClipResult>(uri, request);
        }

        public Task<string> CreateNewEC2DisposableInstance()
        {
            var uri = uriBuilder.Create(UrlPath, "ec2/createdisposableinstance");

            return webApiClient.Post(uri, string.Empty);
        }

        /// <summary>
        /// The stb name is appended to the path as given. The three ec2 stb calls differ only in
        /// this segment's prefix and in the verb: get reads instance info, while start and stop
        /// POST an empty body and read back a bool.
        /// </summary>
        public Task<AwsEc2InstanceInfo> GetStbInstanceInfo(string stbName, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "ec2/getstbinstanceinfo/" + stbName);
            return webApiClient.Get<AwsEc2InstanceInfo>(uri);
        }

        public Task<bool> StartStbInstance(string stbName, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "ec2/startstbinstance/" + stbName);
            return webApiClient.Post<string, bool>(uri, string.Empty);
        }

        public Task<bool> StopStbInstance(string stbName, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "ec2/stopstbinstance/" + stbName);
            return webApiClient.Post<string, bool>(uri, string.Empty);
        }
    }
}
