/*
 * Holds optional per-object overrides for how a highlight is drawn, where a nullable flag left
 * null means no preference at that level. OvershadowFirstBySecond layers two override sets into
 * one fully resolved set, and IsDefault tells whether an instance overrides anything at all.
 * GetTrueOptionNames lists the flags that are switched on by reading the public fields through
 * reflection, so any public bool? field added later joins that list automatically.
 */
using Newtonsoft.Json;
using Pelberia.Common.JsonEditor;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelberia.Common.Highlighting
{
    public class HighlightOverrideSettings
    {
        [DisplayTitle("Object highlight")]
        [BoolDefaults(true, true, "Show", "Hide")]
        public bool? ShowHighlight;

        [DisplayTitle("Object indicator ring")]
        [BoolDefaults(true, true, "Show", "Hide")]
        public bool? ShowPlacementIndicator;

        [DisplayTitle("Destination highlight")]
        [BoolDefaults(true, true, "Show", "Hide")]
        public bool? ShowHighlightSocket;

        [DisplayTitle("Destination line")]
        [BoolDefaults(true, true, "Show", "Hide")]
        public bool? ShowHighlightLine;

        [DisplayTitle("Show progress indicator")]
        [BoolDefaults(true, true, "Show", "Hide")]
        public bool? ShowProgressIndicator;

        [DisplayTitle("Show directional arrows")]
        [BoolDefaults(true, true, "Show", "Hide")]
        public bool? ShowDirectionalArrows;

        [DisplayTitle("Highlights visible through geometry")]
        [BoolDefaults(true, true, "True", "False")]
        public bool? ShowThroughGeometry;

        /// <summary>
        /// Setter-only property that Newtonsoft.Json can fill while deserializing, so a
        /// ShowHighlightArrow key in the JSON is written into ShowPlacementIndicator. Having no
        /// getter, it is never written out when serializing.
        /// </summary>
        [JsonProperty]
        private bool? ShowHighlightArrow { set => ShowPlacementIndicator = value; }

        /// <summary>
        /// True only when every flag is null; a flag explicitly set to false still counts as an
        /// override.
        /// </summary>
        public bool IsDefault()
        {
            return (!ShowHighlight.HasValue) && (!ShowHighlightLine.HasValue) && (!ShowPlacementIndicator.HasValue) &&
                (!ShowHighlightSocket.HasValue) && (!ShowThroughGeometry.HasValue) && (!ShowPlacementIndicator.HasValue) &&
                (!ShowProgressIndicator.HasValue) && (!ShowDirectionalArrows.HasValue) && (!ShowThroughGeometry.HasValue);
        }

        /// <summary>
        /// Builds a compact debug string that lists only the flags that are set, each with a short
        /// tag. For example, ShowHighlight = true and ShowHighlightLine = false give "Override  Hi
        /// True Ln False", and an all-null instance gives just "Override ".
        /// </summary>
        public override string ToString()
        {
            string output = "Override ";
            if (ShowHighlight != null)
            {
                output += $" Hi {ShowHighlight}";
            }

            if (ShowPlacementIndicator != null)
            {
                output += $" Ind {ShowPlacementIndicator}";
            }

            if (ShowHighlightSocket != null)
            {
                output += $" Soc {ShowHighlightSocket}";
            }

            if (ShowHighlightLine != null)
            {
                output += $" Ln {ShowHighlightLine}";
            }
            if (ShowProgressIndicator != null)
            {
                output += $" P {ShowProgressIndicator}";
            }

            if (ShowDirectionalArrows != null)
            {
                output += $" A {ShowDirectionalArrows}";
            }

            if (ShowThroughGeometry != null)
            {
                output += $" Geo {ShowThroughGeometry}";
            }

            return output;
        }

        /// <summary>
        /// Resolves each flag with second taking precedence over first, and falls back to false
        /// when neither sets it, so the result has no nulls. Example: first.ShowHighlight = true
        /// and second.ShowHighlight = null give true, while second = false gives false whatever
        /// first holds. A null argument counts as an instance with nothing set, and neither input
        /// is modified.
        /// </summary>
        public static HighlightOverrideSettings OvershadowFirstBySecond(HighlightOverrideSettings first, HighlightOverrideSettings second)
        {
            if (first == null)
            {
                first = new HighlightOverrideSettings();
            }

            if (second == null)
            {
                second = new HighlightOverrideSettings();
            }

            HighlightOverrideSettings output = new HighlightOverrideSettings();

            output.ShowHighlight = second.ShowHighlight ?? first.ShowHighlight ?? false;
            output.ShowPlacementIndicator = second.ShowPlacementIndicator ?? first.ShowPlacementIndicator ?? false;
            output.ShowHighlightLine = second.ShowHighlightLine ?? first.ShowHighlightLine ?? false;
            output.ShowProgressIndicator = second.ShowProgressIndicator ?? first.ShowProgressIndicator ?? false;
            output.ShowDirectionalArrows = second.ShowDirectionalArrows ?? first.ShowDirectionalArrows ?? false;
            output.ShowHighlightSocket = second.ShowHighlightSocket ?? first.ShowHighlightSocket ?? false;
            output.ShowThroughGeometry = second.ShowThroughGeometry ?? first.ShowThroughGeometry ?? false;

            return output;
        }

        /// <summary>
        /// Returns the names of the public bool? fields whose value is true, in the order
        /// reflection reports them. A null input, or no true flags, gives an empty list. The
        /// private ShowHighlightArrow property is not a field, so it never appears.
        /// </summary>
        public static List<string> GetTrueOptionNames(HighlightOverrideSettings setting)
        {
            List<string> output = new List<string>();
            if (setting == null)
            {
                return output;
            }

            FieldInfo[] fields = typeof(HighlightOverrideSettings).GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                if (field.FieldType == typeof(bool?))
                {
                    bool? result = (bool?)field.GetValue(setting);
                    if (result == true)
                    {
                        // These are the C# field identifiers, such as "ShowHighlight", not the
                        // display titles.
                        output.Add(field.Name);
                    }
                }
            }
            return output;
        }
    }
}
