/*
 * Request body that carries only the access code used to link an invite.
 */
namespace Pelberia.Video.Express.Models
{
    public class LinkFilmExchangeInviteRequest
    {
        public string AccessCode { get; set; }
    }
}
