/*
 * One typed value with an entity id, as listed in a chain's correlation context.
 */
namespace LanvaLix.Operations
{
    public class CorrelationContextItem
    {
        public CorrelationContextType Type { get; set; }
        
        public string Value { get; set; }

        public string EntityId { get; set; }
    }
}
