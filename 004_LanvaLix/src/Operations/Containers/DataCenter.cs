/*
 * A container that also lists its subnets as strings.
 */
using Newtonsoft.Json;

namespace LanvaLix.Operations.Containers;

public class DataCenter : Container
{
    
    public string[] Subnets { get; set; }
}
