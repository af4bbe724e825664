/*
 * Stores a slide image's bytes alongside an EditorClip and a full name, identified by SlideId.
 */
using LanvaLix.Editor;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Pelberia.Data.Entities
{
    public class SlideDataEntity : BaseDataEntity
    {
		public override string Id => SlideId;

		public EditorClip Clip { get; set; }

        public string FullName { get; set; }

        public string SlideId { get; set; }

        public byte[] Data { get; set; }

        public SlideDataEntity()
        {

        }

        /// <summary>
        /// All four arguments are stored by reference, and the clip is the model object itself, not
        /// an EditorClipEntity.
        /// </summary>
        public SlideDataEntity(string slideId, byte[] data, EditorClip clip, string fullName)
        {
            SlideId = slideId;
            Data = data;
            Clip = clip;
            FullName = fullName;
        }

		public override string GetDescriptor()
		{
            return $"SlideId: '{SlideId}' Name: '{FullName}'";
		}
	}
}
