/*
 * Supplies HTTP plumbing for a Serilog Logstash sink: a client that posts payloads with a bearer
 * token, and a JSON formatter that can leave out message templates. The token comes from a static
 * delegate that must be assigned before posting. Without it, every post returns 401 locally and
 * nothing is sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Serilog.Sinks.Http;
using Serilog.Sinks.LogstashHttp;

namespace Pelberia.Editor
{
    public class SynergyAuthenticatedHttpClient : IHttpClient, IDisposable
    {
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Shared by all instances and read on each post, so a refreshed token applies to the next
        /// call.
        /// </summary>
        public static Func<string> RetrieveAuthenticationToken { get; set; }

        public SynergyAuthenticatedHttpClient()
        {
            _httpClient = new HttpClient();
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            string token = RetrieveAuthenticationToken?.Invoke();
            if (string.IsNullOrEmpty(token))
            {
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.Unauthorized));
            }
            
            // The token goes onto the shared client's default headers before each send, not onto
            // the individual request.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Remove then Add replaces any existing Content-Type with plain application/json.
            content.Headers.Remove("Content-Type");
            content.Headers.Add("Content-Type", "application/json");

            return _httpClient.PostAsync(requestUri, content);
        }
        
        public void Configure(Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, System.Threading.CancellationToken cancellationToken)
        {
            // Wraps the stream and routes it through the overload that attaches the token and the
            // JSON content type.
            return PostAsync(requestUri, new StreamContent(contentStream));
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
    
    public class CustomLogstashHttpJsonFormatter : LogstashHttpJsonFormatter
    {
        private readonly bool _omitMessageTemplate;

        public CustomLogstashHttpJsonFormatter(bool omitEnclosingObject = false, string closingDelimiter = null,
            bool renderMessage = false, IFormatProvider formatProvider = null, bool inlineFields = false,
            bool omitMessageTemplate = false)
            : base(omitEnclosingObject, closingDelimiter, renderMessage, formatProvider, inlineFields)
        {
            _omitMessageTemplate = omitMessageTemplate;
        }

        /// <summary>
        /// When omission is on, the template is skipped and the delimiter stays unchanged for the
        /// next field.
        /// </summary>
        protected override void WriteMessageTemplate(string template, ref string delim, TextWriter output)
        {
            if (!_omitMessageTemplate)
            {
                base.WriteMessageTemplate(template, ref delim, output);
            }
        }
    }
}
