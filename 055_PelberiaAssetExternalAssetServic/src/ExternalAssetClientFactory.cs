/*
 * Turns the options into a Refit client for IExternalAssetApi: the URL is checked, the token
 * getter becomes Refit's authorization header source, JSON uses camel case with string enums, and
 * each request passes through a timeout handler.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Refit;
using Pelberia.Asset.ExternalAssetService.Client.Internal;

namespace Pelberia.Asset.ExternalAssetService.Client;

public class ExternalAssetClientFactory
{
    private readonly ExternalAssetApiOptions _options;

    public ExternalAssetClientFactory(ExternalAssetApiOptions options)
    {
        _options = options;
    }

    public IExternalAssetApi Create()
    {
        // Only a null Url is rejected here; any other value goes straight to RestService.For.
        if (_options.Url == null)
        {
            throw new ArgumentException("Bralavan API URL is null");
        }

        // The enum converter's true argument also lets integer enum values be read, besides
        // camel-case names.
        var refitSettings = new RefitSettings
        {
            AuthorizationHeaderValueGetter = _options.AuthTokenGetter == null ? null : (request, cancellation) => new ValueTask<string>(_options.AuthTokenGetter(request, cancellation)),
            ContentSerializer = new SystemTextJsonContentSerializer(new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                Converters = {new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true)}
            }),
            HttpMessageHandlerFactory = () => Internal.HttpMessageHandlerFactory.CreateWithTimeout(_options.HttpRequestTimeout, _options.HttpMessageHandlerFactory)
        };

        return RestService.For<IExternalAssetApi>(_options.Url, refitSettings);
    }
}
