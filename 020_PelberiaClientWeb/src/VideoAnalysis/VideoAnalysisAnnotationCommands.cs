/*
 * Queries annotations from the video analysis service by category, with optional status and
 * annotator filters and paging. Each method puts its query text into path segments through
 * IUriBuilder, adds skip and take with AppendPagingParameters, and issues a GET for a paged
 * response. Because the first segment starts with "?", the builder puts a "/" before it, and the
 * paging step then sees an existing query and uses "&".
 */
using Pelberia.Api.Commands.VideoAnalysis;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.VideoAnalysis;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.VideoAnalysis
{
    public class VideoAnalysisAnnotationCommands: IVideoAnalysisAnnotationCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public VideoAnalysisAnnotationCommands(IUriBuilder uriBuilder, IWebClientSettings settings, IWebApiClient webApiClient)
        {
            this.uriBuilder = uriBuilder;
            this.settings = settings;
            this.webApiClient = webApiClient;
        }

        /// <summary>
        /// The path is read from settings on each access, so a change to the base address takes
        /// effect on the next call.
        /// </summary>
        private string UrlPath => settings.VideoAnalysisBaseAddress + "/annotations";

        public Task<PagedResponse<Annotation>> GetAnnotations(string category, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // This overload always filters on the Active status, and the enum is written by its
            // name. Category "x" gives "…/annotations/?category=x&status=Active", followed by
            // "&skip=…&take=…" when those are given.
            var uri = uriBuilder.Create(UrlPath,$"?category={category}&status={AnnotationStatus.Active}");
            var uri2 = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<Annotation>>(uri2, cancellationToken);
        }

        public Task<PagedResponse<Annotation>> GetAnnotations(string category, string annotatorId = null, AnnotationStatus? status = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var query = new List<string> { "?category=" + category };
            // Status is added only when a value is supplied. With no value, no status filter is
            // sent.
            if (status.HasValue)
            {
                query.Add($"status={status.Value}");
            }

            // An annotatorId that is null, empty or whitespace is left out of the query.
            if (!string.IsNullOrWhiteSpace(annotatorId))
            {
                query.Add("annotatorId=" + annotatorId);
            }

            var uri = uriBuilder.Create(UrlPath, query.ToArray());
            var uri2 = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<Annotation>>(uri2, cancellationToken);
        }
    }
}
