using Pelberia.Session.WebResult;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Web client to save redacted serialized to disk.
	/// </summary>
	public interface IWebServiceClient
	{
		/// <summary>
		/// Occurs when errors arise.
		/// </summary>
		event Action<IWebServiceClient, WebError> OnError;

		/// <summary>
		/// True to censor tokens in requests.
		/// </summary>
		bool RedactTokens { get; set; }

		/// <summary>
		/// True to log parameter values in requests.
		/// </summary>
		bool LogArguments { get; set; }

		/// <summary>
		/// True to all web service requests.
		/// </summary>
		/// <returns>False for DNS/Connectivity issues</returns>
		bool IsNetworkAvailable();

		/// <summary>
		/// Executes a legacy api GET request.
		/// </summary>
		/// <param name="url">Request URL.</param>
		/// <param name="serializerRoot">Node for serialized results container.</param>
		/// <param name="log">True to write requests to the log file.</param>
		Task<WebRequestResult> DoGetRequest(string url, string serializerRoot = "", bool log = true);

		/// <summary>
		/// Executes a POST request meant to send a single file.
		/// </summary>
		/// <param name="url">Request URL.</param>
		/// <param name="buffer">Bytes to post.</param>
		/// <param name="bytesRead">Bytes to send.</param>
		Task<WebRequestResult> DoPostRequest(string url, byte[] buffer, long bytesRead);

		/// <summary>
		/// Executes a POST request meant to send a single file.
		/// </summary>
		/// <param name="url">Request URL.</param>
		/// <param name="buffer">Bytes to post.</param>
		/// <param name="bytesRead">Bytes to send.</param>
		/// <param name="token">Cancellation token.</param>
		Task<WebRequestResult> DoPostRequest(string url, byte[] buffer, long bytesRead, System.Threading.CancellationToken token);

		/// <summary>
		/// Executes a PUT request meant to send a single file.
		/// </summary>
		/// <param name="url">Request URL.</param>
		/// <param name="buffer">Bytes to put.</param>
		/// <param name="bytesRead">Bytes to send.</param>
		Task<WebRequestResult> DoPutRequest(string url, byte[] buffer, long bytesRead);

		/// <summary>
		/// Executes a PUT request meant to send a single file.
		/// </summary>
		/// <param name="url">Request URL.</param>
		/// <param name="buffer">Bytes to put.</param>
		/// <param name="bytesRead">Bytes to send.</param>
		/// <param name="token">Cancellation token.</param>
		Task<WebRequestResult> DoPutRequest(string url, byte[] buffer, long bytesRead, System.Threading.CancellationToken token);

		/// <summary>
		/// Executes a legacy api method POST request.
		/// </summary>
		/// <param name="url">API URL.</param>
		/// <param name="token">Session authentication token.</param>
		/// <param name="type">Datatype field for the request (name of the class that is being sent, capital sensitive -- use nameof(Type)).</param>
		/// <param name="args">An array of objects to be webified.</param>
		Task<WebRequestResult> DoMethodRequest(string url, string token, string type, params object[] args);

		/// <summary>
		/// Executes a legacy api method POST request.
		/// </summary>
		/// <param name="url">API URL.</param>
		/// <param name="method">Method name.</param>
		/// <param name="type">Datatype field for the request (name of the class that is being sent, capital sensitive -- use nameof(Type)).</param>
		/// <param name="args">An array of objects to be webified.</param>
		Task<WebRequestResult> DoPostMethodRequest(string url, string method, string type, params object[] args);

		/// <summary>
		/// Requests the bytes between from and to as a stream; expected is the length the caller
		/// expects. The caller supplies the HttpClient so connections can be shared, and disposes
		/// the returned stream.
		/// </summary>
		Task<IWebStream> DoGetStream(string url, long? from, long? to, long? expected, HttpClient client, System.Threading.CancellationToken token);
	}
}
