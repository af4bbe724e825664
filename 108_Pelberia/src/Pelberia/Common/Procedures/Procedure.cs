/*
 * Data model of a whole procedure as read from JSON. It holds metadata, guidance colours and
 * highlight defaults for steps and events, panel placement, languages, content lists, and the step
 * and event groups. The static helpers deserialize with type-name handling off. The Operation and
 * ConfigurationAction converters pick concrete subclasses from each object's Type field. On bad
 * JSON the helpers log and return null instead of throwing. GetBoundsBottom derives a floor point
 * from the stored bounds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using static BelvoTo.UnityUtil.JsonHelper;

namespace Pelberia.Common.Procedures
{

    [KeepAdvancedSeparate]
    public class Procedure {

        [HideNullOption]
        [Tooltip("Title of the procedure")]
        [GroupInFoldable("General")]
        public string Title;

        [Advanced]
        [HideNullOption]
        [Tooltip("Unique identification string")]
        [HideInEditor]
        public string ID;

        [HideNullOption]
        [Tooltip("Tracks the version of this procedure (e.g., \"2.0-beta\".")]
        [GroupInFoldable("General")]
        public string Version;

        [Advanced]
        [DisplayTitle("MeltaTro version", null)]
        [Tooltip("MeltaTro version used during procedure development.")]
        [HideInEditor]
        public List<int> MeltaTroVersion;
        [Advanced]
        [HideInEditor]
        public List<int> LastUpgradePromptVersion;

        [Advanced]
        [HideInEditor]
        [JsonConverter(typeof(StringEnumConverter))]
        public EditorVersionBehaviour VersionBehaviour = EditorVersionBehaviour.Fixed;
        
        [HideInEditor]
        [DisplayTitle("Guidance mode", null)]
        [JsonConverter(typeof(StringEnumConverter))]
        public GuidanceMode DefaultGuidanceMode;

        [Tooltip("Color of visual guidance elements. (R,G,B,A)")]
        [GroupInFoldable("Guidance")]
        [DisplayTitle("Color", null)]
        public Color GuidanceColor = Color.white;

        [Tooltip("Color of visual guidance elements when focused or ready to interact; highlight color. (R,G,B,A)")]
        [GroupInFoldable("Guidance")]
        [DisplayTitle("Focus color", null)]
        public Color GuidanceFocusColor = new Color32(10, 30, 250, 255);

        [Tooltip("Color of visual guidance elements when ready to complete an operation, but there are other coordinated operations within the same step that are not ready yet")]
        [GroupInFoldable("Guidance")]
        [DisplayTitle("Coordination Ready Color", null)]
        public Color CoordinationReadyColor = new Color32(10, 180, 80, 255);

        [GroupInFoldable("Guidance")]
        [DisplayTitle("Step guidance settings", null)]
        [DiscourageNullInChildren]
        public HighlightOverrideSettings GuidanceStepSettings = new HighlightOverrideSettings() {
            ShowHighlight = false,
            ShowPlacementIndicator = true,
            ShowHighlightLine = true,
            ShowProgressIndicator = true,
            ShowDirectionalArrows = true,
            ShowHighlightSocket = true,
            ShowThroughGeometry = false,
        };

        [GroupInFoldable("Guidance")]
        [DisplayTitle("Event guidance settings", null)]
        [DiscourageNullInChildren]
        public HighlightOverrideSettings GuidanceEventSettings = new HighlightOverrideSettings() {
            ShowHighlight = false,
            ShowPlacementIndicator = false,
            ShowHighlightLine = false,
            ShowHighlightSocket = false,
            ShowProgressIndicator = false,
            ShowDirectionalArrows = false,
            ShowThroughGeometry = false,
        };

        [HideNullOption]
        [Tooltip("Initial position of the procedure panel")]
        [GroupInFoldable("Procedure panel")]
        [DisplayTitle("Initial position", null)]
        public Vector3? PanelPosition;

        [HideNullOption]
        [Tooltip("Initial orientation of the procedure panel")]
        [GroupInFoldable("Procedure panel")]
        [DisplayTitle("Initial rotation", null)]
        public Vector3? PanelRotation = Vector3.zero;

        [HideInEditor]
        [Obsolete("SupportedLanguages will be automatically converted to Languages")]
        public List<string> SupportedLanguages = new List<string>();

        [Tooltip("Manage language options for this procedure")]
        [ChildAddLabel("Add language", "Add new language")]
        public List<LanguageSetting> Languages = new List<LanguageSetting>();

        [HideNullOption]
        [HideDelete]
        [DisplayTitle("Question settings", null)]
        [Tooltip("Settings for the Question operation")]
        public QuizSetting QuizSettings = new QuizSetting();
        [DisplayTitle("3D models", null)]
        public List<ContentConfiguration> ContentConfigurations = new List<ContentConfiguration>();
        public List<VideoContentConfiguration> Videos = new List<VideoContentConfiguration>();
        public List<ImageContentConfiguration> Images = new List<ImageContentConfiguration>();
        public List<AudioContentConfiguration> Sounds = new List<AudioContentConfiguration>();
        public List<StepGroup> StepGroups = new List<StepGroup>();
        [Obsolete("Use EventGroups instead")]
        [HideInEditor]
        public List<EventConfiguration> EventConfigurations = new List<EventConfiguration>();
        public List<EventGroup> EventGroups = new List<EventGroup>();

        [HideInEditor]
        public int InternalFormatCount;

        [HideInEditor]
        public bool HasIndividualMemoryEstimates;

        [CustomReadOnly(CustomReadOnlyFormat.Memory)]
        [HideInEditor]
        public long MemoryUsageInitial;

        [Advanced]
        [CustomReadOnly(CustomReadOnlyFormat.Memory)]
        [HideInEditor]
        public long MemoryUsagePeak;

        [Advanced]
        [Tooltip("Collider bounds used to move the procedure when unlocked.")]
        public Bounds? PlacementBounds;

        [Advanced]
        public bool FreeBoundsPlacement = false;

        [Advanced]
        [Obsolete("AutoBounds are no longer updated automatically but will still be used for old procedures that have no placement bounds")]
        [HideInEditor]
        public Bounds? AutoBounds = null;

        /// <summary>
        /// Prefers PlacementBounds and falls back to AutoBounds. The result is the centre lowered
        /// by the half-height, so a centre of (0, 1, 0) with a y extent of 0.5 gives (0, 0.5, 0).
        /// With neither bounds set, it returns (0, -0.5, 0).
        /// </summary>
        public Vector3 GetBoundsBottom() {
            var bounds = PlacementBounds ?? AutoBounds;
            if (bounds == null) {
                return new Vector3(0, -0.5f, 0);
            }
            var bottom = bounds.Value.center;
            bottom.y -= bounds.Value.extents.y;

            return bottom;
        }

        /// <summary>
        /// Each call builds fresh settings. Subclass choice for operations and actions rests on the
        /// two converters, because type names in the JSON are ignored.
        /// </summary>
        public static JsonSerializerSettings GetProcedureDeserializeSettings() {
            return new JsonSerializerSettings {
                TypeNameHandling = TypeNameHandling.None, // we do json to class conversion through converters
                Converters = new JsonConverter[] { new OperationJsonConverter(), new OperationActionJsonConverter(), new ColorConverter() },
            };
        }

        public static Procedure DeserializeProcedure(string json) {
            return DeserializeProcedurePart<Procedure>(json);
        }

        /// <summary>
        /// Any exception is logged and turned into default, which is null for the class types T is
        /// limited to.
        /// </summary>
        public static T DeserializeProcedurePart<T>(string json) where T : class {
            var settings = GetProcedureDeserializeSettings();
            try {
                return JsonConvert.DeserializeObject<T>(json, settings);
            } catch (Exception e) {
                Debug.LogError($"[ProcedureViewer] Failed to parse Procedure json. {e.Message}");
                return default;
            }
        }

        /// <summary>
        /// This non-generic form serves callers that only know the target type at runtime, and it
        /// also yields null on failure.
        /// </summary>
        public static object DeserializeProcedurePart(string json, Type type) {
            var settings = GetProcedureDeserializeSettings();
            try {
                return JsonConvert.DeserializeObject(json, type, settings);
            } catch (Exception e) {
                Debug.LogError($"[ProcedureViewer] Failed to parse Procedure json as type {type} :  {e.Message}");
            }
            return null;
        }

        [Advanced]
        public enum EditorVersionBehaviour {
            Undecided,
            Fixed,
            AutoUpdate
        }

        public enum GuidanceMode {
            Enabled,
            Disabled,
        }

        public enum ProcedureContext {
            Normal,
            Event
        }
    }
}
