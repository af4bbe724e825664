/*
 * Named server and connection failure kinds, numbered from zero in declared order.
 */
namespace Pelberia.Client.Web.Exceptions
{
    public enum ServerError
    {
        NotFound,
        ServerTimeout,
        InternalServerError,
        Unautorized,
        Forbidden,
        BadRequest,
        ConnectionTimeout
    }
}
