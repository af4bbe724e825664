/*
 * Four HTTP verbs; GET is not among them.
 */
namespace Pelberia.Client.Web.Transport
{
    public enum HttpMethods
    {
        Post,
        Put,
        Delete,
        Patch
    }
}
