/*
 * Short customer reference of id, team and name, embedded in FilmExchangeInvite and NonGameUpload.
 */
namespace Pelberia.Video.Express.Models
{
    public class CustomerRef
    {
        public uint Id { get; set; }
        public uint TeamId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
