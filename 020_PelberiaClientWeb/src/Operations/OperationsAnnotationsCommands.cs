/*
 * Supplies only the address for operations annotations, which is the operations base address plus
 * /annotations. All request methods come from AnnotationCommands<OperationsAnnotation>, which gets
 * the same client, settings and builder.
 */
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix.Annotation;
using Newtonsoft.Json;
using System.Net.Http;
using LanvaLix;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Provides web request implementations for operations annotations commands
    /// </summary>
    public class OperationsAnnotationsCommands : AnnotationCommands<OperationsAnnotation>, IOperationsAnnotationsCommands
    {
        /// <summary>
        /// Read by UrlPath; this class keeps its own reference even though the base also receives
        /// settings.
        /// </summary>
        private readonly IWebClientSettings settings;

        public OperationsAnnotationsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, settings, uriBuilder)
        {
            this.settings = settings;
        }

        /// <inheritdoc />
        protected override string UrlPath => $"{settings.OperationsBaseAddress}/annotations";
    }
}
