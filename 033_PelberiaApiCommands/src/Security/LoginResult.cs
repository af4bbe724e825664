using LanvaLix.Security;

namespace Pelberia.Api.Commands.Security
{
    /// <summary>
    /// The session login's reply: on success the access token to send with later requests.
    /// </summary>
    public class LoginResult
    {
        public bool Success { get; set; }

        public AccessToken AccessToken { get; set; }
    }
}
