using System;
using System.Collections.Generic;
using BelvoTo.ContentSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A content file of the procedure (a 3D model; images and videos derive from it) with the
    /// instances placed in the scene, the named parts steps can target, their colliders and the
    /// points a hand grabs it by.
    /// </summary>
    [DisplayTitle("3D model", "ModelContent")]
    public class ContentConfiguration : BaseContentConfiguration
    {
        [HideInEditor]
        [JsonConverter(typeof(StringEnumConverter))]
        public ContentType ContentType = ContentType.Model;

        /// <summary>The workspace file the content was imported from, if any.</summary>
        [HideInEditor]
        public string BackendFileID;

        /// <summary>Set on content imported in this editing session and not saved yet.</summary>
        [HideInEditor]
        public bool IsTemporary;

        [CustomReadOnly(CustomReadOnlyFormat.Memory)]
        [HideInEditor]
        public long MemoryUsage;

        [ChildAddLabel("Instance", "Add an instance of this content")]
        public List<ContentInstance> Instances = new List<ContentInstance>();

        [ChildAddLabel("Target reference", "Add a named part that steps can target")]
        public List<TargetReference> TargetReferences = new List<TargetReference>();

        /// <summary>References made while editing, not saved with the procedure.</summary>
        [JsonIgnore]
        public List<TargetReference> TempTargetReferences = new List<TargetReference>();

        [ChildAddLabel("Collider", "Add a collider")]
        public List<ColliderDescription> ColliderDescriptions = new List<ColliderDescription>();

        [Advanced]
        public List<GrabPointData> RightGrabPoints;

        [Advanced]
        public List<GrabPointData> LeftGrabPoints;

        [Advanced]
        [Tooltip("Rotation the content is held at when grabbed without a VR hand")]
        public Vector3? NonVrRotation;

        [Advanced]
        public List<string> EquipmentCategories;

        [Advanced]
        [BoolDefaults(true)]
        [Tooltip("Keep animating skinned meshes while they are out of view")]
        public bool? UpdateWhenOffscreen;

        public override LocalizedBundle.ContentGroupId GetContentGroup() => GetContentGroupId(ContentType);

        /// <summary>The bundle folder group files of a content type live in.</summary>
        public static LocalizedBundle.ContentGroupId GetContentGroupId(ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.Image:
                    return LocalizedBundle.ContentGroupId.Image;
                case ContentType.Video:
                    return LocalizedBundle.ContentGroupId.Video;
                case ContentType.Audio:
                    return LocalizedBundle.ContentGroupId.Audio;
                case ContentType.Model:
                    return LocalizedBundle.ContentGroupId.Model;
                default:
                    throw new ArgumentOutOfRangeException(nameof(contentType), contentType, "No content group for this content type");
            }
        }

        public override string ToString() => $"{GetType().Name} {FileName ?? "NULL"} UID {UID ?? "NULL"}";
    }
}
