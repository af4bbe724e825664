namespace Pelberia.Data;

/// <summary>
/// The service refused the user's credentials (or there is no signed-in user); the service's
/// reply, when there is one, is the inner exception.
/// </summary>
public class NotAuthorizedException : Exception
{
    public NotAuthorizedException(IUserContext user, Exception innerException)
        : base("The user is not authorized.", innerException)
    {
        User = user;
    }

    public IUserContext User { get; }
}
