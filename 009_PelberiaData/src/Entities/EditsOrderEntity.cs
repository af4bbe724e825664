/*
 * Stores the order map for one EditType, using the enum value's ToString text as Id so there is
 * one entity identity per edit type.
 */
using LanvaLix.Editor;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Pelberia.Data.Entities
{
    public class EditsOrderEntity : BaseDataEntity
    {
        public override string Id => Type.ToString();

        public EditType Type { get; set; }

        public IDictionary<string, uint> Order { get; set; }

        public EditsOrderEntity() { }

        /// <summary>
        /// Keeps the given dictionary reference rather than a copy.
        /// </summary>
        public EditsOrderEntity(EditType type, IDictionary<string,uint> order)
        {
            Type = type;
            Order = order;
        }

		public override string GetDescriptor()
		{
			return $"Edits count: '{Order.Count}'";
        }
    }
}
