/*
 * Base for config lookups. It builds a "config" URI under the base address that the subclass
 * passes in, adds comma-joined key and scope filters, and fetches the records typed as object.
 * Each record is then serialized back to JSON and deserialized as the requested type T. This
 * converts the loosely typed values without a second request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Config;
using Newtonsoft.Json;

namespace Pelberia.Client.Web.Config
{
    public abstract class ConfigCommands : IConfigCommands
    {
        protected readonly IWebApiClient webApiClient;
        protected readonly IUriBuilder uriBuilder;
        protected string baseAddress;

        public ConfigCommands(IWebApiClient webApiClient, IUriBuilder uriBuilder, string baseAddress)
        {
            this.baseAddress = baseAddress;
            this.webApiClient = webApiClient;
            this.uriBuilder = uriBuilder;
        }


        public async Task<Response<ConfigRecordValue<T>[]>> Get<T>(string[] keys, string[] scopes, CancellationToken cancellationToken)
        {
            var uri = uriBuilder.Create(baseAddress, "config");
            // A null or empty array adds no filter. Keys ["a","b"] become one key parameter with
            // the value "a,b".
            if (keys != null && keys.Length > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("key", String.Join(",", keys)));
            }

            if (scopes != null && scopes.Length > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("scope", String.Join(",", scopes)));
            }
            var result = await webApiClient.Get<Response<ConfigRecordValue<object>[]>>(uri, cancellationToken);
            return new Response<ConfigRecordValue<T>[]>(result.Result.Select(x => JsonConvert.DeserializeObject<ConfigRecordValue<T>>(JsonConvert.SerializeObject(x))).ToArray());
        }

    }
}
