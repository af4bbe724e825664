/*
 * Gives the basketball annotation client all the generic annotation calls of its base class, and
 * sets only the resource path: the basketball base address from settings followed by
 * "/annotations".
 */
using Pelberia.Api.Commands.Basketball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Annotation;

namespace Pelberia.Client.Web.Basketball
{
    public class BasketballAnnotationsCommands : AnnotationCommands<BasketballAnnotation>, IBasketballAnnotationCommands
    {
        private readonly IWebClientSettings settings;

        public BasketballAnnotationsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, settings, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => $"{settings.BasketballBaseAddress}/annotations";
    }
}
