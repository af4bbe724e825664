/*
 * Awaits a wrapped task and turns an HttpRequestException whose Data marks an Unauthorized status
 * into a NotAuthorizedException carrying the current user context; results and every other
 * exception pass through unchanged.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.Decorators;

internal class UnauthorizedExceptionDecorator : IDecorator
{
    private readonly IUserContext _userContext;

    public UnauthorizedExceptionDecorator(IUserContext userContext)
    {
        _userContext = userContext;
    }

    public async Task<T> Decorate<T>(Task<T> task)
    {
        try
        {
            // A failure with no StatusCode entry, or with another status, skips the filter and
            // propagates as the original HttpRequestException.
            return await task;
        }
        catch (HttpRequestException e) when (e.Data.Contains("StatusCode") &&
                                             (HttpStatusCode) e.Data["StatusCode"] == HttpStatusCode.Unauthorized)
        {
            throw new NotAuthorizedException(_userContext, e); // remapping the exception
        }
    }
}
