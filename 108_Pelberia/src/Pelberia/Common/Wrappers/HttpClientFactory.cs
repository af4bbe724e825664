namespace Pelberia.Common.Wrappers
{
    /// <summary>
    /// Factory for creating HTTP instances for use.
    /// </summary>
    public sealed class HttpClientFactory : IHttpClientFactory
    {
        /// <inheritdoc />
        public IHttpClient Create() => new HttpClientWrapper(new System.Net.Http.HttpClient());
    }
}
