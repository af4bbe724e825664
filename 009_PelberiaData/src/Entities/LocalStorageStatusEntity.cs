/*
 * Keeps sync timestamps for local storage as a single record: every instance gets FixedId, so all
 * instances compare equal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Pelberia.Data.Entities
{
    public class LocalStorageStatusEntity : BaseDataEntity
    {
        public static readonly string FixedId = "6f9c8078-4cb3-4d0d-957b-e4069cb512d7";

        /// <summary>
        /// Has no setter, so only the constructor assigns it.
        /// </summary>
        public override string Id { get; }

        public DateTime EditsSyncLastModifiedTime { get; set; }

        public DateTime EditsSyncHistoryFirstModifiedTime { get; set; }

        public DateTime TaggingTemplatesSyncLastModifiedTime { get; set; }

        public DateTime ChatMessagesSyncLastModifiedTime { get; set; }

        public LocalStorageStatusEntity()
        {
            Id = FixedId;
        }

		public override string GetDescriptor()
		{
            return string.Empty;
		}
	}
}
