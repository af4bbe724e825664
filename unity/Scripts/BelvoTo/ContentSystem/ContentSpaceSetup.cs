using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Synergy.SynergyAppState;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// A space as its file keeps it (JSON): its environment, how it is anchored in a physical room,
    /// and the viewers placed in it, each with the setup of its kind.
    /// </summary>
    public class ContentSpaceSetup
    {
        /// <summary>How the space is anchored in a physical room by a QR code.</summary>
        public enum EQrCodeType
        {
            NoMercTracking,
            QrCodeWallMounted,
            QrCodeFloorMounted,
            Floor = QrCodeFloorMounted,
        }

        public string Title;
        public BackendFileInfo Environment;
        public bool IsAR;
        public bool IsQrSpace;
        public EQrCodeType QrCodeType;
        public float FloorOffset;
        public EnvironmentSettings EnvironmentSettings = EnvironmentSettings.DefaultEnvironmentSettings;
        public List<ContentViewerSetup> Viewers = new List<ContentViewerSetup>();

        public bool IsARSpace() => IsAR;

        public BackendFileInfo GetEnvironmentInfo() => Environment;

        /// <summary>The ids of the workspace files the space shows: its environment and each viewer's content.</summary>
        public List<string> GetFileReferences()
        {
            var ids = new List<string>();
            if (Environment?.id != null)
                ids.Add(Environment.id);
            foreach (var setup in (Viewers ?? new List<ContentViewerSetup>()).SelectMany(v => v.ContentSetups))
            {
                for (var content = setup; content != null; content = content.ChildSetup)
                {
                    if (content.File?.id != null && !ids.Contains(content.File.id))
                        ids.Add(content.File.id);
                }
            }
            return ids;
        }

        /// <summary>
        /// How space files are read and written: a viewer setup names its kind, and only the content
        /// system's setup kinds are read back, never a type a file merely names.
        /// </summary>
        public static JsonSerializerSettings RestrictedJsonTypes => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new ViewerSetupBinder(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new BelvoTo.UnityUtil.JsonHelper.ColorConverter() },
        };

        public static ContentSpaceSetup DecodeFromJson(string json)
        {
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ContentSpaceSetup>(json, RestrictedJsonTypes);
        }

        public string EncodeToJson() => JsonConvert.SerializeObject(this, Formatting.Indented, RestrictedJsonTypes);

        private sealed class ViewerSetupBinder : ISerializationBinder
        {
            private readonly DefaultSerializationBinder _default = new DefaultSerializationBinder();

            public Type BindToType(string assemblyName, string typeName)
            {
                var type = typeof(ContentViewerSetup).Assembly.GetType(typeName);
                if (type == null || !typeof(ContentViewerSetup).IsAssignableFrom(type))
                {
                    throw new JsonSerializationException($"{typeName} is not a viewer setup");
                }
                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                _default.BindToName(serializedType, out _, out typeName);
                assemblyName = null;
            }
        }
    }
}
