/*
 * A container that adds a single DynamicUrlResolver string.
 */
namespace LanvaLix.Operations.Containers;

public class Service : Container
{
    public string DynamicUrlResolver { get; set; }
}
