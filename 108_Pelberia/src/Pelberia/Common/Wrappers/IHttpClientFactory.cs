/*
 * Declares a factory producing IHttpClient instances through a parameterless Create method.
 */
namespace Pelberia.Common.Wrappers
{
    public interface IHttpClientFactory
    {
        IHttpClient Create();
    }
}
