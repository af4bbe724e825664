using LanvaLix;

namespace Pelberia.Data.Web;

public static class ServiceResponseChecker
{
    /// <summary>
    /// Throws a <see cref="SynergyWebServiceException"/> if the specified
    /// <see cref="response"/> was not successful.
    /// </summary>
    /// <param name="response">The response to inspect.</param>
    /// <param name="context">String to add to thrown exception; describing what was intended at the time.</param>
    public static void ThrowIfFailedWhile(this Response response, string context)
    {
        // Null responses are not checked here and fail on the Failed access.
        if (response.Failed)
        {
            throw new SynergyWebServiceException(context, response);
        }
    }
}
