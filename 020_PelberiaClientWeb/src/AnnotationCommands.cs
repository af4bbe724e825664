/*
 * Adds lookups of annotations by parent document on top of the generic read-write client. URIs are
 * built under the subclass's UrlPath and sent through the shared web API client. Single-parent
 * lookups are GETs that carry the type name and document id as path segments. Multi-parent lookups
 * POST the id list, with skip and take appended as paging. The typed variants take the type
 * segment from the generic argument, while the untyped ones take it as a string and return the
 * deserialized body as a plain object.
 */
using Pelberia.Api.Commands;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Annotation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public abstract class AnnotationCommands<ApiAnnotation> : ReadWriteCommands<ApiAnnotation>, IAnnotationCommands<ApiAnnotation>
        where ApiAnnotation : LanvaLix.Annotation.Annotation
    {
        private readonly IWebApiClient webApiClient;

        private readonly IUriBuilder uriBuilder;

        public AnnotationCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The type segment is the simple CLR name of V, so a subclass named Note yields the
        /// segment Note, and renaming that type changes the path the request uses.
        /// </summary>
        public Task<Response<V>> GetByParent<V>(string documentId, CancellationToken cancellationToken = default) where V : ApiAnnotation
        {
            var uri = uriBuilder.Create(UrlPath, "getbyparent", typeof(V).Name, documentId);

            return webApiClient.Get<Response<V>>(uri, cancellationToken);
        }

        public Task<object> GetByParentAndType(string apiTypeName, string documentId, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, "getbyparent", apiTypeName, documentId);

            return webApiClient.Get<object>(uri, cancellationToken);
        }

        public Task<PagedResponse<V>> GetByParents<V>(IEnumerable<string> documentIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default) where V : ApiAnnotation
        {
            var uri = uriBuilder.Create(UrlPath, new string[] { "getbyparent", typeof(V).Name }, skip: skip, take: take);

            return webApiClient.Post<IEnumerable<string>, PagedResponse<V>>(uri, documentIds, cancellationToken);
        }

        public Task<object> GetByParentsAndType(string apiTypeName, IEnumerable<string> documentIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, new string[] { "getbyparent", apiTypeName }, skip: skip, take: take);

            return webApiClient.Post<IEnumerable<string>, object>(uri, documentIds, cancellationToken);
        }
    }
}
