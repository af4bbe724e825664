/*
 * Carries the access code, team id and contact details needed to create a film-exchange account.
 */
namespace Pelberia.Video.Express.Models
{
    public class CreateFilmExchangeAccount
    {
        public string AccessCode { get; set; }
        public uint TeamId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Title { get; set; }
        public string Phone { get; set; }
    }
}
