/*
 * Persisted set of edit ids. Being immutable, duplicates collapse and updates replace the whole
 * set; when absent from JSON it stays null.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Pelberia.Editor.Model.Configuration;

public class UnseenEditsOptions : OptionsBase<UnseenEditsOptions>
{
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public ImmutableHashSet<string>? UnseenEditIds { get; set; }
}
