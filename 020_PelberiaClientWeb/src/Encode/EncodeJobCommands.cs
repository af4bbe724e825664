/*
 * Calls the encode service's job endpoints, extending the generic read/write commands for
 * EncodeJob. Each method builds a URI under UrlPath, the encode base address plus "/jobs", through
 * the URI builder and hands it to the web API client. Most methods check their identifiers first
 * and throw before any request is made. Job lookups, worker polling and the queue listing use GET.
 * The single-field updates use PUT with an empty string body, so the job id travels in the path
 * and the new value in the query string. No state is kept between calls beyond the three injected
 * dependencies.
 */
using Pelberia.Api.Commands.Encode;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Encode;
using LanvaLix.Operations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Encode
{
    public class EncodeJobCommands : ReadWriteCommands<EncodeJob>, IEncodeJobCommands
    {
        /// <summary>
        /// These fields keep copies of the dependencies also given to the base constructor, and the
        /// methods of this class use these fields.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EncodeJobCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder ) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Read on each access, so every URI below starts from the current EncodeBaseAddress.
        /// </summary>
        protected override string UrlPath
        {
            get { return this.settings.EncodeBaseAddress + "/jobs"; }
        }

        public Task<Response<EncodeJob>> CreateEncodingJob(EncodeJob job)
        {
            // A null job throws ArgumentException before any request; the job itself is the PUT
            // body, unlike the status updates further down, which send an empty body.
            if (job == null)
            {
                throw new ArgumentException("job");
            }
            Uri url = uriBuilder.Create(UrlPath, "create");
            return webApiClient.Put<EncodeJob, Response<EncodeJob>>(url, job);
        }

        public Task<Response<EncodeJob>> GetNextJob(DocumentRef server, DocumentRef encoderInstanceId, EncodeSourceType sourceType)
        {
            // The checks run in this order, so a call with sourceType None and a null server
            // reports sourceType; all checks finish before the URI is built, which dereferences
            // both refs.
            if (sourceType == EncodeSourceType.None)
            {
                throw new ArgumentNullException(nameof(sourceType));
            }
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }
            if (encoderInstanceId == null)
            {
                throw new ArgumentNullException(nameof(encoderInstanceId));
            }
            // Segments in order: server id, encoder instance id, the enum name of sourceType, then
            // "next"; the reply is a single job wrapped in Response.
            Uri url = uriBuilder.Create(UrlPath, server.Id, encoderInstanceId.Id, sourceType.ToString(), "next");
            return webApiClient.Get<Response<EncodeJob>>(url);
        }

        public Task<Response<EncodeJob>> GetNextJobByDataCenter(DocumentRef dataCenter, DocumentRef encoderInstanceId, EncodeSourceType sourceType)
        {
            if (sourceType == EncodeSourceType.None)
            {
                throw new ArgumentNullException(nameof(sourceType));
            }
            if (dataCenter == null)
            {
                throw new ArgumentNullException(nameof(dataCenter));
            }
            if (encoderInstanceId == null)
            {
                throw new ArgumentNullException(nameof(encoderInstanceId));
            }
            // Same shape as GetNextJob, but keyed by the data center id and ending in
            // "nextbydatacenter".
            Uri url = uriBuilder.Create(UrlPath, dataCenter.Id, encoderInstanceId.Id, sourceType.ToString(), "nextbydatacenter");
            return webApiClient.Get<Response<EncodeJob>>(url);
        }

        public Task<Response<EncodeJob>> GetNextJobTerminationRequest(DocumentRef dataCenter, EncodeSourceType sourceType)
        {
            if (sourceType == EncodeSourceType.None)
            {
                throw new ArgumentNullException(nameof(sourceType));
            }
            if (dataCenter == null)
            {
                throw new ArgumentNullException(nameof(dataCenter));
            }
            // No encoder instance here: the path holds only the data center id, the source type
            // name and "nextterminationrequest".
            Uri url = uriBuilder.Create(UrlPath, dataCenter.Id, sourceType.ToString(), "nextterminationrequest");
            return webApiClient.Get<Response<EncodeJob>>(url);
        }

        public Task<Response<EncodeJob>> GetJobByOperationsJobIdAsync(string operationsJobId)
        {
            // Only null is rejected; an empty operationsJobId still reaches Create as a segment.
            if (operationsJobId == null)
            {
                throw new ArgumentNullException("operationsJobId");
            }
            Uri url = uriBuilder.Create(UrlPath, operationsJobId, "byoperationsjobid");
            return webApiClient.Get<Response<EncodeJob>>(url);
        }

        /// <summary>
        /// skip and take are appended as paging query parameters after the path is built.
        /// </summary>
        public Task<PagedResponse<EncodeJob>> GetJobsByGameIdAsync(string gameId, int? skip = null, int? take = null)
        {
            if (gameId == null)
            {
                throw new ArgumentNullException(nameof(gameId));
            }
            Uri url = uriBuilder.AppendPagingParameters(uriBuilder.Create(UrlPath, "games", gameId), skip, take);
            return webApiClient.Get<PagedResponse<EncodeJob>>(url);
        }

        public Task<PagedResponse<EncodeJob>> GetJobsByAssetIdAsync(string assetId, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (assetId == null)
            {
                throw new ArgumentNullException(nameof(assetId));
            }
            // Mirrors GetJobsByGameIdAsync under an "assets" segment and, unlike it, forwards the
            // cancellation token.
            Uri url = uriBuilder.AppendPagingParameters(uriBuilder.Create(UrlPath, "assets", assetId), skip, take);
            return webApiClient.Get<PagedResponse<EncodeJob>>(url, cancellationToken);
        }

        public Task<Response<EncodeJob>> CompleteJob(DocumentRef jobId)
        {
            // The null-conditional covers both a null jobId and a ref whose Id is null or empty,
            // each reported as ArgumentNullException.
            if (string.IsNullOrEmpty(jobId?.Id))
            {
                throw new ArgumentNullException(nameof(jobId));
            }
            // Id and action are joined into one string before Create, e.g. Id "j1" gives
            // "j1/complete"; FailJob does the same with "/fail".
            Uri url = uriBuilder.Create(UrlPath, jobId.Id + "/complete");
            // The empty string body leaves the whole request in the URI.
            return webApiClient.Put<string, Response<EncodeJob>>(url, string.Empty);
        }

        public Task<Response<EncodeJob>> FailJob(DocumentRef jobId)
        {
            if (string.IsNullOrEmpty(jobId?.Id))
            {
                throw new ArgumentNullException(nameof(jobId));
            }
            Uri url = uriBuilder.Create(UrlPath, jobId.Id + "/fail");
            return webApiClient.Put<string, Response<EncodeJob>>(url, string.Empty);
        }

        public Task<Response<string>> StopEncodingJob(string operationsJobId, string serverId, EncodeJobStatus stopJobStatus = EncodeJobStatus.FailedStoppedByUser)
        {
            if (string.IsNullOrEmpty(operationsJobId))
            {
                throw new ArgumentException(nameof(operationsJobId));
            }
            // The status goes as its numeric enum value, not its name, e.g. a status whose
            // underlying value is 5 becomes stopJobStatus=5.
            IDictionary<string, string> queryParams = new Dictionary<string, string>()
            {
                ["stopJobStatus"] = ((int)stopJobStatus).ToString()
            };
            // A null, empty or whitespace serverId is replaced by an empty string, so Create
            // always receives a non-null last argument.
            Uri url = uriBuilder.Create(UrlPath, "stop", operationsJobId, string.IsNullOrWhiteSpace(serverId) ? "" : serverId);
            url = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response<string>>(url, string.Empty);
        }

        public Task<Response> UpdateStatus(string jobId, EncodeJobStatus status)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            // Unlike StopEncodingJob, the status here is sent by enum name via ToString, not as a
            // number.
            var queryParams = new Dictionary<string, string>()
            {
                ["status"]=status.ToString()
            };

            // The job id is concatenated into the action segment, e.g. "update-status/j1"; the
            // update methods below follow the same pattern.
            var url = uriBuilder.Create(UrlPath, "update-status/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        public Task<Response> SetFailedReason(string jobId, string failedReason)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            // failedReason itself is not checked and goes to AppendQueryParameters as given, null
            // included.
            var queryParams = new Dictionary<string, string>()
            {
                ["failedReason"]=failedReason
            };

            var url = uriBuilder.Create(UrlPath, "failed-reason/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        public Task<Response> UpdateAssetId(string jobId, string assetId)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            var queryParams = new Dictionary<string, string>()
            {
                ["assetId"]=assetId
            };

            var url = uriBuilder.Create(UrlPath, "update-assetid/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        public Task<Response> UpdateAssetPaths(string jobId, string assetStoragePath, string assetPublicUrlDelivery, string assetPublicUrlCdn, string assetPublicUrlDirect)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            // All four values go as query parameters of a single PUT; none of them is checked
            // here.
            var queryParams = new Dictionary<string, string>()
            {
                ["assetStoragePath"] = assetStoragePath,
                ["assetPublicUrlDelivery"] = assetPublicUrlDelivery,
                ["assetPublicUrlCdn"] = assetPublicUrlCdn,
                ["assetPublicUrlDirect"] = assetPublicUrlDirect
            };

            var url = uriBuilder.Create(UrlPath, "update-assetpaths/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        public Task<Response> UpdateAssetPublicUrlDelivery(string jobId, string assetPublicUrlDelivery)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            var queryParams = new Dictionary<string, string>()
            {
                ["assetPublicUrlDelivery"] = assetPublicUrlDelivery
            };

            var url = uriBuilder.Create(UrlPath, "update-assetpublicurldelivery/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        public Task<PagedResponse<EncodingJobQueueItem>> GetEncodingQueue(EncodingQueueFilter filter)
        {
            // When filter or its JobStatuses is null this stays empty, so only the paging values
            // are appended.
            var queryParams = new Dictionary<string,string>();
            if (filter?.JobStatuses is not null)
            {
                int i = 0;
                foreach (EncodeJobStatus status in filter.JobStatuses)
                {
                    // Keys are indexed in enumeration order, e.g. two statuses give
                    // statusFilter[0] and statusFilter[1], each holding the numeric enum value.
                    queryParams[$"statusFilter[{i++}]"] = ((int)status).ToString();
                }
            }

            var url = uriBuilder.Create(UrlPath, "get-by-status");
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            // Paging is appended after the status filters; a null filter passes null skip and
            // take.
            urlNew = uriBuilder.AppendPagingParameters(urlNew, filter?.Skip, filter?.Take);
            return webApiClient.Get<PagedResponse<EncodingJobQueueItem>>(urlNew);
        }

        public Task<Response> UpdateStage(string jobId, EncodeJobStage stage)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            // Stage goes by enum name here, whereas RtmpEndpointCommands.UpdateStage sends its
            // stage as a number.
            var queryParams = new Dictionary<string, string>()
            {
                ["stage"]=stage.ToString(),
            };

            var url = uriBuilder.Create(UrlPath, "update-stage/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        /// <summary>
        /// percent is formatted with the invariant culture, so the decimal separator does not
        /// depend on the machine's locale settings.
        /// </summary>
        public Task<Response> UpdateProcessedPercent(string jobId, double percent)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            var queryParams = new Dictionary<string, string>()
            {
                ["percent"]=percent.ToString(CultureInfo.InvariantCulture),
            };

            var url = uriBuilder.Create(UrlPath, "update-percent/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        public Task<Response> UpdateProcessedMillis(string jobId, int millis)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            // Only jobId is checked; millis is sent as given, zero or negative values included.
            var queryParams = new Dictionary<string, string>()
            {
                ["millis"]=millis.ToString(),
            };

            var url = uriBuilder.Create(UrlPath, "update-millis/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }

        /// <summary>
        /// Like UpdateProcessedPercent, cpu is formatted with the invariant culture.
        /// </summary>
        public Task<Response> UpdateCurrentCpu(string jobId, double cpu)
        {
            if (string.IsNullOrEmpty(jobId))
            {
                throw new ArgumentException(nameof(jobId));
            }
            var queryParams = new Dictionary<string, string>()
            {
                ["cpu"]=cpu.ToString(CultureInfo.InvariantCulture),
            };

            // Each single-field update has its own "update-.../jobId" segment; this one carries
            // the cpu reading.
            var url = uriBuilder.Create(UrlPath, "update-cpu/"+jobId);
            var urlNew = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(urlNew, string.Empty);
        }
    }
}
