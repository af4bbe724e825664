using LanvaLix;

namespace Pelberia.Api.Commands.Security
{
    /// <summary>
    /// The credentials the session login posts, with the site that signs in.
    /// </summary>
    public class LoginRequest
    {
        public SynergySite Site { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
