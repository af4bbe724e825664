/*
 * Holds an image overlay's bytes and file name, identified by OverlayId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Pelberia.Data.Entities
{
    public class ImageOverlayEntity : BaseDataEntity
    {
        public override string Id => OverlayId;
        public byte[] Data { get; set; }

        public string OverlayId { get; set; }

        public string FileName { get; set; }

        public ImageOverlayEntity()
        {

        }

        /// <summary>
        /// OverlayId is not set here, so Id stays null until the caller assigns it; the byte array
        /// reference is kept, not copied.
        /// </summary>
        public ImageOverlayEntity(string fileName, byte[] data)
        {
            FileName = fileName;
            Data = data;
        }

		public override string GetDescriptor()
		{
            return $"OverlayId: '{OverlayId}' File: '{FileName}'";
		}
	}
}
