/*
 * Persists an EditorClip by copying its parts into properties and rebuilding it with ToModel;
 * identity comes from CustomerClip.Id, so CustomerClip has to be set before Id, equality or
 * hashing is used.
 */
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System.Collections.Generic;

namespace Pelberia.Data.Entities
{
    public class EditorClipEntity : BaseDataEntity
    {
		public override string Id => CustomerClip.Id;

		public List<VideoAngle> Angles { get; set; }

        public CustomerClip CustomerClip { get; set; }

        public List<EditorColumn> EventInformation { get; set; }

        public List<MediaSource> MediaSources { get; set; }

		public List<EventTag> Tags { get; set; }

        public TextOverlay TextOverlay { get; set; }
        
		public LocalCaptureEvent CustomerEvent { get; set; }

        public EditorClipEntity() { }

        /// <summary>
        /// Lists and objects are assigned by reference, so the entity and the source clip share
        /// them; only a null Tags list is replaced with a fresh empty one.
        /// </summary>
        public EditorClipEntity(EditorClip clip)
        {
            Angles = clip.Angles;
            CustomerClip = clip.CustomerClip;
            EventInformation = clip.EventInformation;
            MediaSources = clip.MediaSources;
            Tags = clip.Tags ?? new List<EventTag>();
            TextOverlay = clip.TextOverlay;
            CustomerEvent = clip.CustomerEvent;
        }

        /// <summary>
        /// Returns the stored references as they are, so an entity built from a clip with null Tags
        /// gives back an empty list rather than null.
        /// </summary>
        public EditorClip ToModel()
        {
            return new EditorClip
            {
                Angles = Angles,
                CustomerClip = CustomerClip,
                EventInformation = EventInformation,
                MediaSources = MediaSources,
                Tags = Tags,
                TextOverlay = TextOverlay,
                CustomerEvent = CustomerEvent
            };
        }

		public override string GetDescriptor()
		{
            // Null-conditional access prints empty quotes when CustomerClip is null.
            return $"Name: '{CustomerClip?.Title}' Description: '{CustomerClip?.Comments}'";
		}

        #region Equals

        /// <summary>
        /// Hashes Id only. A null or empty Id always hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(CustomerClip.Id))
            {
                return -1;
            }

            return CustomerClip.Id.GetHashCode();
        }

        #endregion
    }
}
