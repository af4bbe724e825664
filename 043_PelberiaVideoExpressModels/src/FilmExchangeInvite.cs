/*
 * An existing invite: sender id, creation, activation and expiry times, an Activated flag and the
 * reference of the customer who created it.
 */
using System;

namespace Pelberia.Video.Express.Models
{
    public class FilmExchangeInvite
    {
        public uint Id { get; set; }
        public uint FromCustomerId { get; set; }
        public DateTime Created { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public DateTime? Expiration { get; set; }
        public bool Activated { get; set; }

        public CustomerRef CreatedCustomer { get; set; }
    }
}
