/*
 * Baseball annotation commands. The annotation operations inherited from AnnotationCommands are
 * pointed at the baseball annotations path, and this class adds a bulk restore call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Annotation;

namespace Pelberia.Client.Web.Baseball
{
	public class BaseballAnnotationsCommands : AnnotationCommands<BaseballAnnotation>, IBaseballAnnotationsCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		public BaseballAnnotationsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
			: base(webApiClient, settings, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		protected override string UrlPath => $"{this.settings.BaseballBaseAddress}/annotations";

		/// <summary>
		/// Sends the ids as the body of a PUT to the annotations path followed by the segments
		/// restore and bulk. Nothing is returned to the caller beyond completion of the task.
		/// </summary>
		public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.UrlPath, "restore", "bulk");
			await this.webApiClient.Put(requestUrl, ids, cancellationToken);
		}
	}
}
