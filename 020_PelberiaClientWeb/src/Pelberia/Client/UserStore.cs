/*
 * Holds a user token in a settable property, with no validation or persistence.
 */
namespace Pelberia.Client
{ 
    public class UserStore : IUserStore
    {
        public string UserToken { get; set; }
    }
}
