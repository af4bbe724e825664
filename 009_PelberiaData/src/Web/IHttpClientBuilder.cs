using System.Net.Http;

namespace Pelberia.Data.Web;

public interface IHttpClientBuilder
{
  /// <summary>
  /// Builder steps each return the builder, so they can be chained before Build or BuildHandler.
  /// </summary>
  IHttpClientBuilder LogRequests();

  /// <summary>
  /// Allows the http message handler to add access_token to the querystring if it exists.
  /// </summary>
  IHttpClientBuilder RefreshAccessToken();

  /// <summary>
  /// Filter picks which request URIs get authenticated; null leaves the choice to the
  /// implementation.
  /// </summary>
  IHttpClientBuilder Authenticate(Predicate<Uri> filter = null);

  IHttpClientBuilder UseHandler(Func<HttpClientHandler> handler);

  IHttpClientBuilder SetupHandler(Action<HttpMessageHandler> setup);

  /// <summary>
  /// Takes the message handlers and builds a new HttpClient.
  /// </summary>
  HttpClient Build();

  /// <summary>
  /// Takes the message handlers and builds a new HttpMessageHandler.
  /// </summary>
  HttpMessageHandler BuildHandler();
}
