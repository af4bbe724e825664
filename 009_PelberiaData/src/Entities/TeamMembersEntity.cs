/*
 * Caches the UserRef list of one team, with TeamId as the entity Id.
 */
using LanvaLix.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Pelberia.Data.Entities
{
    public class TeamMembersEntity : BaseDataEntity
    {
		public override string Id => TeamId;

		public string TeamId { get;set;}

        public IEnumerable<UserRef> Customers { get; set; }

		public TeamMembersEntity() { }

		/// <summary>
		/// Stores the given sequence without copying it.
		/// </summary>
		public TeamMembersEntity(string teamId, IEnumerable<UserRef> customers)
		{
            TeamId = teamId;
            Customers = customers;
        }

		public override string GetDescriptor()
		{
            // Count() enumerates Customers each time the descriptor is built; a null Customers
            // prints an empty count.
            return $"TeamId:'{TeamId}' Customers count:'{Customers?.Count()}'";
		}
	}
}
