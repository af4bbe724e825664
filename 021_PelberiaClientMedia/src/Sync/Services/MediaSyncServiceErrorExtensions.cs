/*
 * Turns download-related exceptions into human-readable messages through
 * ExceptionToMessageConverter, passing the onlyCode flag through unchanged. The public method
 * picks a branch by exception type, and the private helpers unwrap inner exceptions until they
 * reach a WebException or an HTTP status code. Any type or shape that matches no branch yields an
 * empty string.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Data;

namespace Pelberia.Client.Media.Sync.Services;

public static class MediaSyncServiceErrorExtensions
{
    private static string GetErrorMessageFromHttpRequestException(HttpRequestException httpRequestException, bool onlyCode)
    {
        // A WebException inside the request exception is preferred over the request's own status
        // code.
        return httpRequestException.InnerException is WebException webException
            ? ExceptionToMessageConverter.GetHumanReadableWebException(webException, onlyCode)
            : ExtractMessage(httpRequestException, onlyCode);
    }

    public static string GetErrorFriendlyMessageByExceptionType(this Exception ex, bool onlyCode)
    {
        switch (ex)
        {
            // An explicit status code wins. Otherwise only an inner AggregateException is
            // searched, and any other inner exception falls through to the empty string.
            case FileDownloadException fileDownloadException:
                if (fileDownloadException.StatusCode.HasValue)
                {
                    return ExceptionToMessageConverter.GetHumanReadableHttpStatus(fileDownloadException.StatusCode, onlyCode);
                }
                if (fileDownloadException.InnerException is AggregateException aggregateException)
                {
                    return ExtractMessage(aggregateException, onlyCode);
                }
                break;
            case HttpRequestException httpRequestException:
                return GetErrorMessageFromHttpRequestException(httpRequestException, onlyCode);
            case TaskCanceledException _:
                // This fixed text ignores onlyCode. A plain OperationCanceledException matches no
                // case and gives an empty string.
                return "Task was cancelled.";
        }

        return string.Empty;
    }

    private static string ExtractMessage(AggregateException aggregateException, bool onlyCode)
    {
        // Only the first HttpRequestException among the inner exceptions is used, and any others
        // are ignored.
        return aggregateException.InnerExceptions.OfType<HttpRequestException>().FirstOrDefault() is { } httpRequestException
            ? GetErrorMessageFromHttpRequestException(httpRequestException, onlyCode)
            : string.Empty;
    }

    private static string ExtractMessage(HttpRequestException httpRequestException, bool onlyCode)
    {
        return ExceptionToMessageConverter.GetHumanReadableHttpStatus(httpRequestException.StatusCode, onlyCode);
    }
}
