/*
 * Wraps one shared HttpClient for JSON calls to a REST service rooted at a base URI, sending a
 * bearer token with every request. The string-level GET, PUT and POST methods issue and time each
 * request. The typed overloads serialize their argument with ServiceAPISerializer, call the string
 * method, then pass the reply body through the virtual HandleServiceReponse. GetFullUri and the
 * resource-name helpers build the request URIs, and ServiceResponse models a reply envelope whose
 * reported error can become a local exception.
 */
using Serilog;


namespace Pelberia.HeatMap.Model.ServiceAPI
{
	public class RESTServiceAPIBase
	{
		protected Uri BaseUri { get; private set; }
		/// <summary>
		/// GetHttpClient creates this on first use and reuses it for every later request on this
		/// instance, so the token in its headers is fixed from then on.
		/// </summary>
		private HttpClient? _client;
		private readonly string _token;

		public RESTServiceAPIBase(Uri baseUri, string token)
		{
			BaseUri = baseUri;
			_token = token;
		}

		/// <summary>
		/// The cancellation token is passed to GetStringAsync, so a cancelled request is aborted
		/// while in flight.
		/// </summary>
		protected internal async Task<string> WebClientGet(Uri uri, CancellationToken token)
		{
			var httpClient = CreateGetClient();

			TraceRequestBegin("Get", uri);
			var startRequest = DateTime.Now;
			try
			{
				// GetStringAsync throws HttpRequestException for a non-success status, so a GET
				// fails on an error reply without a separate status check.
				var result = await httpClient.GetStringAsync(uri, token);
				// A cancellation that arrives after the body has been read still ends in
				// OperationCanceledException instead of a returned result.
				token.ThrowIfCancellationRequested();

				TraceRequestEnd("Get", uri, startRequest, null, token.IsCancellationRequested);
				return result;
			}
			catch (Exception e)
			{
				TraceRequestEnd("Get", uri, startRequest, e, token.IsCancellationRequested);
				throw e;
			}
		}

		/// <summary>
		/// The status code is checked here, so PUT and POST throw on an error status, as GET does.
		/// </summary>
		private async Task<string> HandleReponse(HttpResponseMessage completedEvent)
		{
			completedEvent.EnsureSuccessStatusCode();
			return await completedEvent.Content.ReadAsStringAsync();
		}

		private static void TraceRequestBegin(string requestID, Uri uri)
		{
		}

		private static void TraceRequestEnd(string requestID, Uri uri, DateTime startRequest, Exception? error, bool canceled)
		{
			var elapsed = DateTime.Now - startRequest;
			var success = error == null | canceled;
			_ = string.Format("[WebClient.{0}] completed duration={1} succeed={2} canceled={4} {3}  uri={5}",
				requestID, elapsed, success,
				error == null ? "" : error.Message, canceled, uri);
		}

		protected internal async Task<T> WebClientGet<T>(Uri uri, CancellationToken token)
		{
			var json = await WebClientGet(uri, token);

			// Going through HandleServiceReponse means the same deserialization hook serves GET,
			// PUT and POST.
			return HandleServiceReponse<T>(json);
		}

		/// <summary>
		/// Virtual so that a subclass can change how every typed reply body becomes T; by default
		/// this is plain JSON deserialization.
		/// </summary>
		protected virtual T HandleServiceReponse<T>(string json)
		{
			return ServiceAPISerializer.Deserialize<T>(json);
		}

		protected async Task<string> WebClientPut(Uri uri, string data, CancellationToken token)
		{
			var httpClient = CreatePostClient();
			var startRequest = DateTime.Now;

			TraceRequestBegin("Put", uri);
			try
			{
				var content = new StringContent(data);
				var completedEvent = await httpClient.PutAsync(uri, content, token);

				var result = await HandleReponse(completedEvent);

				TraceRequestEnd("Put", uri, startRequest, null, token.IsCancellationRequested);

				return result;
			}
			catch (Exception exception)
			{
				TraceRequestEnd("Put", uri, startRequest, exception, token.IsCancellationRequested);

				throw exception;
			}
		}

		/// <summary>
		/// Sends T1 as JSON and reads the reply as T2; the single-type overload below reads the
		/// reply back as the type it sent.
		/// </summary>
		protected async Task<T2> WebClientPut<T1, T2>(Uri uri, T1 data, CancellationToken token)
		{
			var jsonIn = ServiceAPISerializer.Serialize(data);

			var jsonOut = await WebClientPut(uri, jsonIn, token);

			return HandleServiceReponse<T2>(jsonOut);
		}

		protected async Task<T1> WebClientPut<T1>(Uri uri, T1 data, CancellationToken token)
		{
			var jsonIn = ServiceAPISerializer.Serialize(data);

			var jsonOut = await WebClientPut(uri, jsonIn, token);

			return HandleServiceReponse<T1>(jsonOut);
		}

		protected internal async Task<string> WebClientPost(Uri uri, string data, CancellationToken token)
		{
			var httpClient = CreatePostClient();
			var startRequest = DateTime.Now;

			TraceRequestBegin("Post", uri);
			try
			{
				var content = new StringContent(data, System.Text.Encoding.UTF8, "application/json");
				var completedEvent = await httpClient.PostAsync(uri, content, token);

				var result = await HandleReponse(completedEvent);

				TraceRequestEnd("Post", uri, startRequest, null, token.IsCancellationRequested);

				return result;
			}
			catch (Exception exception)
			{
				TraceRequestEnd("Post", uri, startRequest, exception, token.IsCancellationRequested);

				throw exception;
			}
		}

		protected internal Task<T> WebClientPost<T>(Uri uri, T data, CancellationToken token)
		{
			return WebClientPost<T, T>(uri, data, token);
		}

		protected internal async Task<T2> WebClientPost<T1, T2>(Uri uri, T1 data, CancellationToken token)
		{
			var jsonIn = ServiceAPISerializer.Serialize(data);

			var jsonOut = await WebClientPost(uri, jsonIn, token);

			return HandleServiceReponse<T2>(jsonOut);
		}

		private HttpClient GetHttpClient()
		{
            if (_client == null)
            {
				// Enables gzip and deflate decompression and sets the JSON Accept and bearer
				// Authorization headers once, as defaults for every request made by this client.
				var handler = new HttpClientHandler
				{
					AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
				};
				_client = new HttpClient(handler);

				_client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
				_client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _token);
			}

			return _client;
		}

		private HttpClient CreateGetClient()
		{
			return GetHttpClient();
		}

		private HttpClient CreatePostClient()
		{
			return GetHttpClient();
		}

		public Uri GetFullUri(string resource, string queryString = null)
		{
			return GetFullUri(resource, null, queryString);
		}

		public virtual Uri GetFullUri(string resource, string action, string queryString)
		{
			// The resource and action are joined with a slash, e.g. Games and GetGames give
			// Games/GetGames. The result is resolved against BaseUri by standard relative-URI
			// rules: a base that ends in a slash keeps its last segment, and one without a
			// trailing slash has that segment replaced.
			var url = string.IsNullOrEmpty(action) ? resource : string.Format("{0}/{1}", resource, action);
			var uri = new Uri(BaseUri, url);

			if (!string.IsNullOrEmpty(queryString))
			{
				// UriBuilder puts queryString in as the query; a null or empty queryString leaves
				// the URI with no query.
				uri = new UriBuilder(uri) {Query = queryString}.Uri;
			}
			return uri;
		}

		public static string GetDefaultResourceNameForType(Type type)
		{
			// Strips a trailing Dto, then appends s unless the name already ends in s. For
			// example, SportSeason gives SportSeasons, TeamShortInfoDto gives TeamShortInfos, and
			// GameShotDetails stays as it is.
			var typeName = type.Name;
			if (typeName.EndsWith("Dto"))
			{
				typeName = typeName.Substring(0, typeName.Length - 3);
			}
			return typeName.EndsWith("s") ? typeName : string.Format("{0}s", typeName);
		}

		public static string GetDefaultResourceName<T>()
		{
			return GetDefaultResourceNameForType(typeof (T));
		}
	}

	public class ServiceResponse 
	{
		/// <summary>
		/// Starts as true, so a reply whose JSON has no Success field still reads as successful
		/// after deserialization.
		/// </summary>
		private bool success = true;
		private int statusCode;

		public bool Success
		{
			get { return success; }
			set { success = value; }
		}

		public ServiceResponseException Exception { get; set; }

		public int StatusCode
		{
			get { return statusCode; }
			set { statusCode = value; }
		}
	}

	public class ServiceResponse<T> : ServiceResponse
	{
		private T payload;

		public T Payload
		{
			get { return payload; }
			set { payload = value; }
		}
	}

	public class ServiceResponseException
	{
		public string Message { get; set; }
		public string StackTraceString { get; set; }

		public Exception ToException()
		{
			return new RemoteExeption(Message, StackTraceString);
		}
	}

	class RemoteExeption : Exception
	{
		private string _stackTrace;

		public RemoteExeption(string message, string stackTrace) :
			base(message)
		{
			_stackTrace = stackTrace;
		}

		/// <summary>
		/// Returns the trace text supplied by the service, so anyone reading this exception sees
		/// the remote trace instead of where it was thrown locally.
		/// </summary>
		public override string StackTrace
		{
			get { return _stackTrace; }
		}
	}
}
