using System;
using LanvaLix;

namespace Pelberia.Data.Web;

/// <summary>
/// Signals errors that occur while processing a web API Response.
/// </summary>
public class SynergyWebServiceException : Exception
{
    /// <summary>
    /// Gets the response for which this exception occurred.
    /// </summary>
    public Response Response { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SynergyWebServiceException"/>
    /// class with a specified response whose details describe the exception.
    /// </summary>
    /// <param name="context">A string describing the current operation while the exception occurred.</param>
    /// <param name="response">The response with the failure details.</param>
    public SynergyWebServiceException(string context, Response response = null)
    {
        _context = context;
        Response = response;
    }

    /// <summary>
    /// The message holds only the operation context; the failure details stay in Response.
    /// </summary>
    public override string Message =>
        $"Web service failed while {_context}";

    private readonly string _context;
}
