/*
 * Holds a map of string keys to unsigned values for one edit, with EditId serving as Id so
 * equality follows it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Data.Entities
{
    public class ClipsOrderEntity : BaseDataEntity
    {
        public override string Id => EditId;

        /// <summary>
        /// Edit id
        /// </summary>
        public string EditId {get;set;}

        public IDictionary<string, uint> ClipsOrder { get; set; }

		public override string GetDescriptor()
		{
			return $"EditId: '{EditId}' Clips count: '{ClipsOrder.Count}'";
        }
    }
}
