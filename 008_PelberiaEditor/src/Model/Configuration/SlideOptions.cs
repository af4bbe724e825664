/*
 * Persisted slide durations, one for plain slides and one for group slides. A flag picks between
 * them when reading or writing.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Pelberia.Editor.Model.Configuration;

public class SlideOptions : OptionsBase<SlideOptions>
{
    [DefaultValue(3000UL)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public ulong DefaultDuration { get; set; }

    [DefaultValue(0UL)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public ulong GroupSlideDuration { get; set; }

    /// <summary>
    /// For example, an instance deserialized from JSON that lacks both properties returns 0 for
    /// GetDuration(true) and 3000 for GetDuration(false).
    /// </summary>
    public ulong GetDuration(bool isGroup)
        => isGroup ? GroupSlideDuration : DefaultDuration;

    /// <summary>
    /// Writes only the field that GetDuration reads for the same flag, so a set followed by a get
    /// round-trips.
    /// </summary>
    public void SetDuration(ulong duration, bool isGroup)
    {
        if (isGroup)
        {
            GroupSlideDuration = duration;
        }
        else
        {
            DefaultDuration = duration;
        }
    }
}
