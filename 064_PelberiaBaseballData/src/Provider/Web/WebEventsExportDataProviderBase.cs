/*
 * Posts a filter request for one entity id and datasource to an external events endpoint and
 * returns the raw JSON with its reported record count. The sport name chosen by a flag is
 * formatted into the base URL, and the request is authorized with a bearer token. Non-success
 * responses raise an HttpRequestException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Client;
using Pelberia.Common.Wrappers;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Pelberia.Helpers;
using IHttpClientFactory = Pelberia.Common.Wrappers.IHttpClientFactory;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal abstract class WebEventsExportDataProviderBase<T> : WebDataProviderBase<T>
        where T : IApiEntity
    {
        private const string Baseball = "baseball";
        private const string Softball = "softball";
        private const string TotalRecordsJsonField = "totalRecords";
        private const string DataSourcesFilterField = "datasources";
        private const string TakeField = "take";
        /// <summary>
        /// Sent as a JSON string, not a number, as the take limit in the request body.
        /// </summary>
        private const string TakeCount = "1000";

        private readonly IHttpClientFactory _httpClientFactory;

        protected WebEventsExportDataProviderBase(IPelberiaClient webClient, IdFactory idFactory, IHttpClientFactory httpClientFactory)
            : base(webClient, idFactory)
        {
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        }

        protected async Task<(string jsonData, int totalRecords)> GetEventsAsJsonFromExternalFilterAsync(
            string baseUrl,
            string filterRelativePath,
            string idsFilterField,
            string entityId,
            Datasource datasource,
            string accessToken,
            bool isBaseball,
            CancellationToken cancellation = default)
        {
            // The sport name fills the base URL's format placeholder, e.g. a base of ".../{0}/"
            // with isBaseball true gives ".../baseball/", then the relative path is appended.
            var url = string.Format(baseUrl, isBaseball ? Baseball : Softball) + filterRelativePath;
            // Serializes to a body of the form {idsField: [entityId], "datasources": [datasource
            // name], "take": "1000"}.
            var parameters = new Dictionary<string, object>()
            {
                { idsFilterField, new List<string>() { entityId } },
                { DataSourcesFilterField, new List<string>() { datasource.ToString() } },
                { TakeField, TakeCount}
            };

            // A new client is created per call and disposed when the call ends.
            using (var client = _httpClientFactory.Create())
            {
                client.SetAuthenticationHeader(new AuthenticationHeaderValue("Bearer", accessToken));

                var jsonBody = JsonConvert.SerializeObject(parameters);
                var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(url, content, cancellation);

                // The error body is not read; only the status code goes into the exception
                // message.
                if (response.IsSuccessStatusCode is false)
                    throw new HttpRequestException($"Error code: {response.StatusCode}");

                var result = await response.Content.ReadAsStringAsync(cancellation);

                var jsonObject = JObject.Parse(result);

                // A missing totalRecords field gives 0; a value that cannot be cast to int throws.
                var totalRecords = jsonObject.TryGetValue(TotalRecordsJsonField, out var recordsCount) ? (int)recordsCount : 0;

                // The whole response text is returned, not just the records part.
                return (result, totalRecords);
            }
        }
    }
}
