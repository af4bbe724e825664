using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// One placement of a content configuration in the procedure: where it stands, and the alias
    /// and UID its parts are referenced by ("alias/Child/Part").
    /// </summary>
    [DisplayTitle("Instance")]
    public class ContentInstance
    {
        [HideNullOption]
        [Tooltip("Name the instance and its parts are referenced by")]
        public string Alias;

        [PreventEdit]
        [HideInEditor]
        [CustomReadOnly(CustomReadOnlyFormat.None)]
        public string UID;

        /// <summary>The UID of the configuration it is an instance of, when it is kept apart from it.</summary>
        [HideInEditor]
        public string ConfigurationUID;

        [BoolDefaults(true)]
        [Tooltip("Whether the instance is shown when the procedure starts")]
        public bool? Enabled;

        public Vector3 Position;
        public Vector3 Rotation;
        [Tooltip("Scale of the instance; none keeps its natural size")]
        public Vector3? Scale;

        public override string ToString() => $"Instance {Alias ?? "NULL"} UID {UID ?? "NULL"}";
    }
}
