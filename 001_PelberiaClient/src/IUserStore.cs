/*
 * Declares storage for one user token string that can be read and written.
 */
namespace Pelberia.Client
{
    public interface IUserStore
    {
        string UserToken { get; set; }
    }
}
