/*
 * A Container type that adds a Host string.
 */
namespace LanvaLix.Operations
{
    public class NodeContainer : Container
    {
        public string Host { get; set; }
    }
}
