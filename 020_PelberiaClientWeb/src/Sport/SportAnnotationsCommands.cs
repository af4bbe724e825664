/*
 * Adds a bulk restore call for sport annotations on top of AnnotationCommands, whose constructor,
 * unlike the other command bases here, also receives the settings. Restore sends the whole id list
 * as the body of one PUT to {UrlPath}/restore/bulk and awaits it.
 */
using System.Collections.Generic;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix.Annotation;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Sport
{
    public class SportAnnotationsCommands : AnnotationCommands<SportAnnotation>, ISportAnnotationsCommands
    {
        private readonly IWebApiClient _webApiClient;
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;

        public SportAnnotationsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, settings, uriBuilder)
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Read on each access, so the route follows the current SportBaseAddress of the stored
        /// settings.
        /// </summary>
        protected override string UrlPath => _settings.SportBaseAddress + "/annotations";

        public async Task Restore( IEnumerable<string> ids
                                 , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            var url = _uriBuilder.Create( UrlPath, new[] { "restore", "bulk" } );
            // All ids go in a single request body, and the task completes once that PUT finishes.
            await _webApiClient.Put( url, ids, cancellationToken );
        }
    }
}
