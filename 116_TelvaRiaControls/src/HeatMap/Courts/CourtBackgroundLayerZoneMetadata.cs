/*
 * Per-zone display settings for a court background, attached to an element as a collection and
 * looked up by a string Key. Reading the attached collection creates and stores an empty one when
 * none is set. Lookups therefore always have a list to search.
 */
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Layout;

namespace TelvaRia.Controls.HeatMap.Courts
{
    public class CourtBackgroundLayerZoneMetadata : AvaloniaObject
    {
        public static readonly double Defaults_FontSize = 10.0;

        public static readonly AttachedProperty<CourtBackgroundLayerZoneMetadataCollection> ZonesMetadataProperty =
            AvaloniaProperty.RegisterAttached<CourtBackgroundLayerZoneMetadata, AvaloniaObject, CourtBackgroundLayerZoneMetadataCollection>("ZonesMetadata");

        /// <summary>
        /// DefaultFontSize starts at 10.0 from Defaults_FontSize unless markup sets it.
        /// </summary>
        public CourtBackgroundLayerZoneMetadata()
        {
            this.DefaultFontSize = Defaults_FontSize;
        }

        public string Key { get; set; }
        public Thickness VisibleRectMargin { get; set; }
        public Orientation Orientation { get; set; }
        public Orientation Orientation2 { get; set; }
        public double LayoutTransformAngle { get; set; }
        public double DefaultFontSize { get; set; }
        public bool EnhanceReadability { get; set; }
        public bool HideSemiTransparentBackground { get; set; }

        public static CourtBackgroundLayerZoneMetadata GetZonesMetadataForKey(AvaloniaObject obj, string key)
        {
            CourtBackgroundLayerZoneMetadataCollection zonesMetadata = GetZonesMetadata(obj);

            if (zonesMetadata is null)
            {
                return null;
            }

            // Keys are compared with ordinal string equality. With duplicate keys the first entry
            // in collection order wins, and a missing key gives null.
            return zonesMetadata.FirstOrDefault<CourtBackgroundLayerZoneMetadata>(o => o.Key == key);
        }

        public static CourtBackgroundLayerZoneMetadataCollection GetZonesMetadata(AvaloniaObject obj)
        {
            CourtBackgroundLayerZoneMetadataCollection value = obj.GetValue(ZonesMetadataProperty);
            // The first read on an object with no value stores a new empty collection on it. Later
            // reads, and any items added, share that same instance.
            if (value == null)
            {
                value = new CourtBackgroundLayerZoneMetadataCollection();
                SetZonesMetadata(obj, value);
            }
            return value;
        }
        public static void SetZonesMetadata(AvaloniaObject obj, CourtBackgroundLayerZoneMetadataCollection value)
        {
            obj.SetValue(ZonesMetadataProperty, value);
        }
    }

    public class CourtBackgroundLayerZoneMetadataCollection : AvaloniaList<CourtBackgroundLayerZoneMetadata>
    {
    }
}
