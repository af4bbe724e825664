/*
 * A container that is reached through a public host and a private host.
 */
namespace LanvaLix.Operations.Containers;

public class Server : Container
{
    public string PublicHost { get; set; }
    public string PrivateHost { get; set; }
}
