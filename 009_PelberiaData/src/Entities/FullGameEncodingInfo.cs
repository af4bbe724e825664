/*
 * Records an asset's title and date under its AssetId, which serves as the entity Id.
 */
using LanvaLix.Assets;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Pelberia.Data.Entities
{
    public class FullGameEncodingInfo : BaseDataEntity
    {
		public override string Id => AssetId;

        public string AssetId { get; set; }

        public string Title { get; set; }

        public DateTime Date { get; set; }

        public override string GetDescriptor()
        {
            // Date is formatted with the current culture inside the descriptor.
            return $"AssetId:'{AssetId}' Title: '{Title}' Date: '{Date}'";
        }
    }
}
