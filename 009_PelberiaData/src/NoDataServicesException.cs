namespace Pelberia.Data;

/// <summary>
/// Neither the service nor the local store could answer a query.
/// </summary>
public class NoDataServicesException : Exception
{
    public NoDataServicesException(string message) : base(message)
    {
    }
}
