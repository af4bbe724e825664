// ReSharper disable once CheckNamespace
#pragma warning disable 1591

namespace LanvaLix.Basketball
{
    /// <summary>
    /// Named comparison group with an id, tied to one league.
    /// </summary>
    public class StatComparisonGroup
    {
        public string Id { get; set; }

        public MonikerRef League { get; set; }
        
        public string Name { get; set; }
    }
}
