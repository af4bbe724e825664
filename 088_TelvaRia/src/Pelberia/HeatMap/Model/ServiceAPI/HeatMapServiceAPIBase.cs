/*
 * Adds typed GET helpers over the base REST client: the reply is deserialized as T, then passed
 * through a transform, and WebClientGetSRPayload uses this to unwrap the Payload of a
 * ServiceResponse envelope.
 */
using Newtonsoft.Json.Linq;

namespace Pelberia.HeatMap.Model.ServiceAPI
{
	public class HeatMapServiceAPIBase : RESTServiceAPIBase
	{
        public HeatMapServiceAPIBase(Uri baseUri, string token)
            : base(baseUri, token)
		{

		}

		protected internal async Task<T1> WebClientGet<T, T1>(Uri uri, Func<T, T1> transform, CancellationToken token = default)
        {
			var result = await WebClientGet<T>(uri, token);
			var json = transform(result);
			return json;
		}

		protected internal async Task<T> WebClientGetSRPayload<T>(Uri uri, CancellationToken token = default)
		{
			var serviceResponse = WebClientGet<ServiceResponse<T>, T>(uri, t => t.Payload, token);
			return await serviceResponse;
		}
	}
}
