/*
 * Frame-track settings with value equality. The constructor Json.NET uses turns a stored week
 * count into days, so loaded objects hold the period only in FrametrackExpirationDays.
 */
using Newtonsoft.Json;
using System;

namespace Pelberia.Editor.Model.Configuration;
public class FrameTracksOptions : IEquatable<FrameTracksOptions> {
    [JsonProperty]
    public bool IsFrameTracksEnabled { get; set; }

    [JsonProperty]
    public byte FrametrackExpirationDays { get; set; }

    [JsonProperty]
    public byte FrametrackExpirationWeeks { get; set; }

    public FrameTracksOptions(bool isFrameTracksEnabled, byte frametrackExpirationDays) {
        IsFrameTracksEnabled = isFrameTracksEnabled;
        FrametrackExpirationDays = frametrackExpirationDays;
    }

    /// <summary>
    /// Non-zero weeks win over days: weeks 2 with days 5 gives days 14 and weeks 0. Above 36 weeks
    /// the product exceeds a byte, e.g. 37 × 7 = 259 wraps to 3 in the default unchecked context.
    /// </summary>
    [JsonConstructor]
    public FrameTracksOptions(bool isFrameTracksEnabled, byte frametrackExpirationDays, byte frametrackExpirationWeeks) {
        IsFrameTracksEnabled = isFrameTracksEnabled;
        if (frametrackExpirationWeeks != 0) {
            FrametrackExpirationDays = (byte)(frametrackExpirationWeeks * 7);
            FrametrackExpirationWeeks = 0;
        } else {
            FrametrackExpirationDays = frametrackExpirationDays;
        }
    }

    /// <summary>
    /// Compares all three fields; the object overload first requires the exact same runtime type,
    /// so a subclass instance never equals a base instance.
    /// </summary>
    public bool Equals(FrameTracksOptions other) {
        if (other is null) {
            return false;
        }

        return IsFrameTracksEnabled == other.IsFrameTracksEnabled
            && FrametrackExpirationDays == other.FrametrackExpirationDays
            && FrametrackExpirationWeeks == other.FrametrackExpirationWeeks;
    }

    public override bool Equals(object obj) {
        if (obj is null) { return false; }
        if (ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != GetType()) { return false; }

        return Equals(obj as FrameTracksOptions);
    }

    /// <summary>
    /// Hashes the same three fields Equals compares, so equal objects get equal hashes.
    /// </summary>
    public override int GetHashCode() {
        return 31 * IsFrameTracksEnabled.GetHashCode()
            ^ 17 * FrametrackExpirationDays.GetHashCode()
            ^ 27 * FrametrackExpirationWeeks.GetHashCode();
    }
}
