/*
 * A sealed container that adds only a host.
 */
namespace LanvaLix.Operations.Containers
{
    public sealed class Node : Container
    {
        public string Host { get; set; }
    }
}
